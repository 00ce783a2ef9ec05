// Stand-in for the NGUI widgets: they hold what the scripts set, and the console host prints it.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = new Color(1f, 1f, 1f);
}

public class UILabel : UIWidget
{
	public string text = string.Empty;
}

public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}

public class UISlicedSprite : UISprite
{
}

public class UISlider : MonoBehaviour
{
	public float sliderValue = 1f;

	public void ForceUpdate()
	{
	}
}
