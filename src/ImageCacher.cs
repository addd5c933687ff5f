/*
 * Caches sprites loaded from Resources by path in one shared dictionary. A load that returns null
 * isn't cached, so the next call for that path tries Resources again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImageCacher {
	public static ImageCacher sharedManager = new ImageCacher();

	Dictionary<string, Sprite> library = new Dictionary<string, Sprite>();

	public Sprite getImageByPath(string path) {
		if (path == null) return null;
		if (library.ContainsKey(path)) {
			return library[path];
		} else {
			Sprite image = Resources.Load<Sprite> (path);
			if (image != null) {
				library.Add (path, image);
			}
			return image;
		}
	}

	public void clearCache() {
		library.Clear ();
	}
}
