/*
 * Holds a list of canvas images set in the inspector and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinPanelButtonController : MonoBehaviour {

	public Image[] canvasImages;

}
