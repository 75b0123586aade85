// Stand-in for Unity's renderers and art assets (UnityEngine): renderers keep state only; Sprite, Texture2D, Material and AudioClip are blank placeholders (new Sprite { name = "..." }).
using System.Collections.Generic;

namespace UnityEngine {

public class Renderer : Component {
	static readonly List<string> layers = new List<string> { "Default" };
	public bool enabled = true;
	public int sortingOrder, sortingLayerID;
	public string sortingLayerName {
		get { return sortingLayerID >= 0 && sortingLayerID < layers.Count ? layers[sortingLayerID] : "Default"; }
		set { if (!layers.Contains(value)) layers.Add(value); sortingLayerID = layers.IndexOf(value); }
	}
}

public class SpriteRenderer : Renderer {
	public Sprite sprite;
	public Color color = Color.white;
}

public class TrailRenderer : Renderer {
	public float time = 5f, startWidth = 1f, endWidth = 1f;
}

public class Sprite : Object {}
public class Texture : Object {}
public class Texture2D : Texture {}
public class Material : Object {}
public class AudioClip : Object {}

}
