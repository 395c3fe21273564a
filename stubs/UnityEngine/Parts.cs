// A stand-in for the Unity engine: physics, sound, animation, light and UI components.
// Not Unity: sounds are printed, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	// A box of the given size around the object's position.
	public class Collider : Component
	{
		public Vector3 size = new Vector3(1, 1, 1);
		public bool isTrigger;

		internal bool Overlaps(Collider o)
		{
			Vector3 a = transform.position, b = o.transform.position;
			return Math.Abs(a.x - b.x) < (size.x + o.size.x) / 2 && Math.Abs(a.y - b.y) < (size.y + o.size.y) / 2
				&& Math.Abs(a.z - b.z) < (size.z + o.size.z) / 2;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip?.name);

		// A one-shot here is over as it starts, so nothing is left playing.
		public void Stop() { }
	}

	public class Animator : Component
	{
		public readonly Dictionary<string, object> values = new Dictionary<string, object>();
		public void SetFloat(string name, float value) => values[name] = value;
		public void SetBool(string name, bool value) => values[name] = value;
	}

	public class Light : Component
	{
		public float intensity;
	}
}

namespace UnityEngine.UI
{
	public class Image : Component
	{
		public Color color = new Color(1, 1, 1, 1);
		public float fillAmount = 1;
	}

	public class Text : Component
	{
		public string text = "";
	}

	public class InputField : Component
	{
		// The field that was clicked last takes what example/ types.
		public static InputField focused;
		public string text = "";
		public void OnPointerClick(PointerEventData eventData) => focused = this;
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		public GameObject currentSelectedGameObject;
		void Start() => current = this;
		public void SetSelectedGameObject(GameObject selected, BaseEventData eventData) => currentSelectedGameObject = selected;
	}

	public class BaseEventData { }

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) { }
	}
}
