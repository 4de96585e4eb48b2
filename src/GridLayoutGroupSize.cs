/*
 * On enable, sizes the grid cells to the full rect width and one eighth of its height.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutGroupSize : MonoBehaviour {

    public GridLayoutGroupSize()
    {
    }
	void OnEnable () {
        GetComponent<GridLayoutGroup>().cellSize = new Vector2(GetComponent<RectTransform>().rect.width, GetComponent<RectTransform>().rect.height / 8);

	}

}
