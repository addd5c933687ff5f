/*
 * Shows a skin's cached image and formatted price, hides the price once bought, toggles the
 * selected marker, and reports clicks to an optional delegate with itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinCell : MonoBehaviour
{

	public SkinCellDelegate selectCell;

    public Image image;
    public GameObject selected;
    public Text price;

    // Start is called before the first frame update
    void Start()
    {
    }

    public void updateSkin(Skin skin, bool isBought, bool isSelected)
    {
    	image.sprite = ImageCacher.sharedManager.getImageByPath(skin.pathImage);
    	price.text = skin.price.ToString("N0");
    	price.gameObject.SetActive(!isBought);
    	selected.SetActive(isSelected);
    }

    public void clickCell()
    {
    	if (selectCell != null) {
    		selectCell(this);
    	}
    }
}
