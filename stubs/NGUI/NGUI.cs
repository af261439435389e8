// Stand-in for the NGUI widgets that src/ uses: only the called members, no drawing.
using UnityEngine;

public class UILabel : MonoBehaviour { public string text = ""; }
public class UIDraggablePanel : MonoBehaviour { }
public class UIDragPanelContents : MonoBehaviour { public UIDraggablePanel draggablePanel; }

public class UIGrid : MonoBehaviour
{
	public bool repositionNow;

	// Lays the children out in one column, a row every 100 units.
	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		int row = 0;
		foreach (Transform t in transform) t.localPosition = new Vector3(0, -100 * row++, 0);
	}
}
