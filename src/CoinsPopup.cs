/*
 * Shows a popup that announces received coins and plays a coin animation on its own controller. On
 * enable it hides the game's main coin controller and initializes the local one for the "Popup"
 * layer. PrepareFor opens the popup and its canvas, then picks the sprite and localized texts by
 * coin kind. Close reverses this: it restores the main controller, refreshes coins and notifies
 * the game-over controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinsPopup : MonoBehaviour
{
    public CoinsController coinsController;
    public GameObject popup;
    public Image coinSpriteRenderer;
    public Sprite normalCoinSprite;
    public Sprite hardCoinSprite;
    public Text topText;
    public Text coinNumberText;

    private void OnEnable()
    {
        GameControl.instance.coinsController.gameObject.SetActive(false);
        coinsController.Initialize("Popup", 10);
    }

    public void PrepareFor(bool softCoin, int qty)
    {
        if (!popup.activeSelf)
        {
            popup.SetActive(true);
        }
        if (!GameControl.instance.popupCanvas.activeSelf)
        {
            GameControl.instance.popupCanvas.SetActive(true);
        }
        // A soft coin maps to type 0 and a hard coin to type 1. The animation starts at the coin
        // icon's position.
        coinsController.StartAnim(softCoin ? 0 : 1, coinSpriteRenderer.gameObject.transform.position, qty, false);
        coinSpriteRenderer.sprite = softCoin ? normalCoinSprite : hardCoinSprite;
        topText.text = Localization.GetText("coins_popup", softCoin ? 1 : 0);
        // The store_menu text index is 1 for soft coins and 2 for hard coins.
        coinNumberText.text = "" + qty + " " + Localization.GetText("store_menu", softCoin ? 1 : 2);
    }

    public void Close()
    {
        WoloAudio.WEvent("button");
        GameControl.instance.coinsController.gameObject.SetActive(true);
        GameControl.instance.RefreshCoins();
        if (popup.activeSelf)
        {
            popup.SetActive(false);
        }
        GameControl.instance.popupCanvas.SetActive(false);

        ClienchefsGameOverController.instance.ClosedPopup();
    }
}
