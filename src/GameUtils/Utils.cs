/*
 * Static helpers for list cloning, fitting a sprite to the camera, parsing hex colors, switching
 * and loading scenes, UI pointer hit tests, listing direct children, and coroutines for delays and
 * canvas fades. The scene helpers work together: changeActiveSceneToSceneWithName disables the
 * current scene's root camera, optionally all its roots, and activates another already loaded
 * scene. The coroutine helpers run only when passed to a MonoBehaviour's StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GameUtils
{

    public static class Utils
    {
        /// <summary>
        /// Builds a new List from each element's own Clone(); how deep the copy goes depends on
        /// that Clone.
        /// </summary>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : ICloneable
        {
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }

        /// <summary>
        /// Scales obj so its sprite covers the camera's orthographic view; objects without a
        /// SpriteRenderer are left unchanged.
        /// </summary>
        public static void resizeSpriteToCameraRect(GameObject obj, Camera camera)
        {
            SpriteRenderer spriteRenderer = obj.GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                return;
            }
            obj.transform.localScale = Vector3.one;

            var width = spriteRenderer.sprite.bounds.size.x;
            var height = spriteRenderer.sprite.bounds.size.y;

            // Example: orthographicSize 5 on a 1920×1080 screen gives 10 units high and 10 / 1080
            // × 1920 ≈ 17.78 wide; a 2×2 sprite then gets scale (8.89, 5).
            var worldScreenHeight = camera.orthographicSize * 2.0f;
            var worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

            // Width and height factors differ, so the sprite is stretched to the screen's aspect;
            // z scale is set to 0.
            obj.transform.localScale = new Vector3(worldScreenWidth / width, 
                                               worldScreenHeight / height, 0);
        }

        /// <summary>
        /// Accepts RRGGBB or RRGGBBAA with an optional # or 0x; alpha defaults to 255. E.g.
        /// "#10FF80" gives bytes 16, 255, 128, 255.
        /// </summary>
        public static Color hexToColor(string hex)
        {
            // Both prefixes are removed wherever they occur, not only at the start.
            hex = hex.Replace("0x", string.Empty);
            hex = hex.Replace("#", string.Empty);
            byte a = 255;
            // Fewer than six characters left makes Substring throw, and non-hex digits make
            // byte.Parse throw FormatException.
            byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
            // Only a length of exactly 8 reads alpha; with 7 characters the extra one is ignored.
            if (hex.Length == 8) {
                a = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);
            }
            // Color32 converts implicitly to Color, mapping each byte 0–255 to 0–1.
            return new Color32(r, g, b, a);
        }

        /// <summary>
        /// GetSceneByName finds only loaded scenes, so the target must already be loaded, for
        /// example additively through loadScene.
        /// </summary>
        public static void changeActiveSceneToSceneWithName(String name, bool deactivateElements = false, bool activeElements = true) {
            Scene currentScene = SceneManager.GetActiveScene();
            deactivateScene(currentScene, deactivateElements);
            activateScene(SceneManager.GetSceneByName(name), activeElements);
        }

        /// <summary>
        /// Raycasts all UI under the mouse through the current EventSystem and reports whether any
        /// hit has a Button; needs an EventSystem in the scene.
        /// </summary>
        public static bool isPointerOverUIButton()
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            return raycastResults.FindAll(obj => obj.gameObject.GetComponent<Button>() != null).Count > 0;
        }

        /// <summary>
        /// Same raycast, but any hit carrying a RectTransform counts, which covers UI elements in
        /// general.
        /// </summary>
        public static bool isPointerOverUIObject()
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            return raycastResults.FindAll(obj => obj.gameObject.GetComponent<RectTransform>() != null).Count > 0;
        }

        /// <summary>
        /// Reports whether some UI raycast hit under the mouse draws above the sprite; a null
        /// sprite counts as covered.
        /// </summary>
        public static bool isSpriteOverUI(SpriteRenderer sprite)
        {
            if (sprite == null) {
                return true;
            }
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            List<RaycastResult> raycastResults = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, raycastResults);
            // Layer values give the sorting layers' order, unlike their IDs. E.g. a sprite at
            // layer value 0, order 5 is covered by a hit at layer value 0, order 6 or at layer
            // value 1, but not by one at order 5.
            var sortLayer = SortingLayer.GetLayerValueFromID(sprite.sortingLayerID);
            return raycastResults.FindAll(obj => {
                var layerValue = SortingLayer.GetLayerValueFromID(obj.sortingLayer);
                var onHigherLayer = layerValue > sortLayer;
                var higherOnSameLayer = layerValue == sortLayer && obj.sortingOrder > sprite.sortingOrder;
                return onHigherLayer || higherOnSameLayer;
            }).Count > 0;
        }

        /// <summary>
        /// Makes scene active, optionally enables every root object, then enables the first root
        /// object with a Camera.
        /// </summary>
        public static void activateScene(Scene scene, bool activeElements = false) {
            SceneManager.SetActiveScene(scene);
            if (activeElements) {
                foreach(GameObject obj in scene.GetRootGameObjects()) {
                    obj.SetActive(true);
                }
            }

            // First throws InvalidOperationException when no root object has a Camera, here and in
            // deactivateScene.
            var camera = scene.GetRootGameObjects().First(obj => obj.GetComponent<Camera>() != null);
            camera.SetActive(true);
        }

        /// <summary>
        /// Disables the first root camera, then optionally every root object.
        /// </summary>
        public static void deactivateScene(Scene scene, bool deactivateElements = false) {
            var camera = scene.GetRootGameObjects().First(obj => obj.GetComponent<Camera>() != null);
            camera.SetActive(false);
            if (deactivateElements) {
                foreach(GameObject obj in scene.GetRootGameObjects()) {
                    obj.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The true flag includes inactive objects; the filter keeps only direct children and drops
        /// the parent itself, whose parent is not itself.
        /// </summary>
        public static List<GameObject> childrenGameObjects(GameObject parent)
        {
            return parent.GetComponentsInChildren<Transform>(true).Select(x => x.gameObject).ToList().FindAll(obj => obj.transform.parent == parent.transform);
        }

        /// <summary>
        /// Waits delay seconds of scaled game time, then calls action once.
        /// </summary>
        public static IEnumerator asyncActionWithDelay(float delay, Action action) {
            yield return new WaitForSeconds(delay);
            action();
        }

        /// <summary>
        /// Changes alpha by Time.deltaTime / time each frame; e.g. time 0.5 at 60 frames per second
        /// moves about 0.033 per frame, about 30 frames. A fade in starts from 0 and ends pinned at
        /// 1; a fade out deactivates the CanvasGroup's GameObject once alpha reaches 0.
        /// </summary>
        public static IEnumerator changeActiveWithFadeCanvasGroup(CanvasGroup canvas, float time, bool toActive) {
            if (toActive) {
                canvas.alpha = 0;
            }
            while((canvas.alpha < 1 && toActive) || (canvas.alpha > 0 && !toActive))
            {
                if (toActive) {
                    canvas.alpha += Time.deltaTime / time;
                } else {
                    canvas.alpha -= Time.deltaTime / time;
                }
                yield return null;
            }
            if (!toActive) {
                canvas.gameObject.SetActive(false);
            } else {
                canvas.alpha = 1;
            }
        }

        public static IEnumerator loadScene(String name, bool saveCurrentScene, Action callback = null, Action<float> progressCallback = null) {
            // saveCurrentScene true loads additively and keeps open scenes; false replaces them.
            var op = SceneManager.LoadSceneAsync (name, saveCurrentScene ? LoadSceneMode.Additive : LoadSceneMode.Single);
            // progressCallback gets op.progress once per frame while loading and is not called
            // after isDone, so the final value may go unreported; callback runs once loading
            // completes.
            while(!op.isDone) {
                if (progressCallback != null) {
                    progressCallback(op.progress);
                }
                yield return null;
            }
            if (callback != null) {
                callback();
            }
        }
    }
}
