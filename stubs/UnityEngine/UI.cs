// Stand-in for Unity's uGUI (UnityEngine.UI, UnityEngine.EventSystems) and RectTransform (UnityEngine): components keep state only; nothing is drawn.
namespace UnityEngine {

public class RectTransform : Transform {}

}

namespace UnityEngine.EventSystems {

public class UIBehaviour : MonoBehaviour {
	protected virtual void Awake() {}
}

}

namespace UnityEngine.UI {

public class Graphic : EventSystems.UIBehaviour {
	Color col = Color.white;
	public virtual Color color { get { return col; } set { col = value; } }
}

public class MaskableGraphic : Graphic {}

public class Text : MaskableGraphic {
	string txt = "";
	public virtual string text { get { return txt; } set { txt = value; } }
}

public class Image : MaskableGraphic {
	/// <summary>
	/// A plain field here, so values outside 0 to 1 are kept. Unity's fillAmount setter clamps to
	/// 0..1.
	/// </summary>
	public float fillAmount = 1f;
}

public struct ColorBlock {
	public Color normalColor, disabledColor;
}

public class Selectable : EventSystems.UIBehaviour {
	public bool interactable = true;
	public ColorBlock colors = new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.784f, 0.784f, 0.784f, 0.5f) };
}

public class Button : Selectable {}

public class Toggle : Selectable {
	public bool isOn;
}

public class InputField : Selectable {
	string txt = "";
	public string text { get { return txt; } set { txt = value ?? ""; } }
}

}
