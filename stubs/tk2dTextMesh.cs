// Stand-in for 2D Toolkit's text mesh: a component that keeps its text; nothing is drawn.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
}
