/*
 * Holds the UI references for one game listing row: image, title, description and buy button.
 */
using UnityEngine.UI;
using UnityEngine;

public class MoreGamesEntry : MonoBehaviour
{
    public Image image;
    public Text titleReadout;
    public Text descriptionReadout;
    public Button buyButton;
}
