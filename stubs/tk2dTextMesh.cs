// Stand-in for the 2D Toolkit text renderer: it holds its text; nothing is drawn.
public class tk2dTextMesh : UnityEngine.MonoBehaviour
{
	public string text;
}
