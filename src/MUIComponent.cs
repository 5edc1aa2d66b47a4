/*
 * Gives on-screen controls a size set by whoever builds them, read-only x and y from the
 * transform's position, and scale and alpha setters that change one component each.
 */
using UnityEngine;

/// <summary>
/// Base of the on-screen controls: size, position, scale and alpha.
/// </summary>
public class MUIComponent : MonoBehaviour {
	public float width;
	public float height;

	public float x {
		get { return transform.position.x; }
	}

	public float y {
		get { return transform.position.y; }
	}

	public float scaleX {
		get { return transform.localScale.x; }
		set { transform.localScale = new Vector3 (value, transform.localScale.y, transform.localScale.z); }
	}

	public float scaleY {
		get { return transform.localScale.y; }
		set { transform.localScale = new Vector3 (transform.localScale.x, value, transform.localScale.z); }
	}

	public float alpha {
		set {
			// Needs a SpriteRenderer on the same object; red, green and blue are copied back
			// unchanged.
			SpriteRenderer sprite = GetComponent <SpriteRenderer>();
			sprite.color = new Color (sprite.color.r, sprite.color.g, sprite.color.b, value);
		}
	}
}
