using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Builds what Unity's scene files hold: objects, UI parts, dialogs, sounds and the clips' animation events.
public static class Scene
{
	public static GameObject Obj(string name, GameObject parent = null, string tag = null, bool active = true)
	{
		GameObject obj = new GameObject(name);
		if (parent != null) obj.transform.SetParent(parent.transform, false);
		if (tag != null) obj.tag = tag;
		if (!active) obj.SetActive(false);
		return obj;
	}

	public static T Add<T>(GameObject obj) where T : Component
	{
		return obj.AddComponent<T>();
	}

	public static T Add<T>(string name, GameObject parent = null, string tag = null) where T : Component
	{
		return Obj(name, parent, tag).AddComponent<T>();
	}

	public static GameObject At(GameObject obj, float x, float y)
	{
		obj.transform.localPosition = new Vector3(x, y, 0f);
		return obj;
	}

	// A UI object: RectTransform of the given size at a local position.
	public static GameObject Ui(string name, GameObject parent, float w = 100f, float h = 40f, float x = 0f, float y = 0f, bool active = true)
	{
		GameObject obj = Obj(name, parent);
		RectTransform rect = obj.AddComponent<RectTransform>();
		rect.sizeDelta = new Vector2(w, h);
		rect.localPosition = new Vector3(x, y, 0f);
		if (!active) obj.SetActive(false);
		return obj;
	}

	public static Text Text(GameObject parent, string name, string text = "", float x = 0f, float y = 0f)
	{
		Text txt = Ui(name, parent, 200f, 40f, x, y).AddComponent<Text>();
		txt.text = text;
		return txt;
	}

	public static Image Image(GameObject parent, string name, float w = 100f, float h = 100f, float x = 0f, float y = 0f)
	{
		Image img = Ui(name, parent, w, h, x, y).AddComponent<Image>();
		img.sprite = Sprite(name);
		return img;
	}

	// A button; with a text it is a text row (Text + Button on one object, as the dialogs' rows), else an Image button.
	public static Button Button(GameObject parent, string name, UnityAction click = null, string text = null, float x = 0f, float y = 0f)
	{
		GameObject obj = Ui(name, parent, 200f, 40f, x, y);
		if (text != null) obj.AddComponent<Text>().text = text;
		else obj.AddComponent<Image>().sprite = Sprite(name);
		Button btn = obj.AddComponent<Button>();
		if (click != null) btn.onClick.AddListener(click);
		return btn;
	}

	public static Scrollbar Scrollbar(GameObject parent, string name, UnityAction<float> change = null)
	{
		Scrollbar bar = Ui(name, parent, 300f, 30f).AddComponent<Scrollbar>();
		if (change != null) bar.onValueChanged.AddListener(change);
		return bar;
	}

	// The object's Animator (added if missing), and the messages its clip sends when the parameter gets the value.
	public static Animator Anim(GameObject obj, string parameter = null, bool value = true, params string[] messages)
	{
		Animator anim = obj.GetComponent<Animator>();
		if (anim == null) anim = obj.AddComponent<Animator>();
		if (parameter != null) Engine.AnimationEvent(anim, parameter, value, messages);
		return anim;
	}

	// The common dialog: dlg (RectTransform, Animator: "show"=false sends HideEnd, "show"=true ShowEnd if asked) with its content under dlg_active.
	public static T Dialog<T>(string name, GameObject parent, out GameObject active, bool show_end = false) where T : Component
	{
		GameObject dlg = Ui(name, parent, 800f, 600f);
		Anim(dlg, "show", false, "HideEnd");
		if (show_end) Anim(dlg, "show", true, "ShowEnd");
		active = Ui(name + "_active", dlg, 800f, 600f);
		return dlg.AddComponent<T>();
	}

	// The selection frame of a dialog's rows.
	public static GameObject Selected(GameObject parent, string name = "spr_row_selected")
	{
		return Image(parent, name, 200f, 40f).gameObject;
	}

	public static AudioSource Audio(GameObject parent, string name, string tag = "sound")
	{
		return Add<AudioSource>(name, parent, tag);
	}

	// Blank placeholder art.
	public static Sprite Sprite(string name)
	{
		Sprite spr = UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
		spr.name = name;
		return spr;
	}

	public static List<Sprite> Sprites(string prefix, int count)
	{
		List<Sprite> list = new List<Sprite>();
		for (int i = 0; i < count; i++) list.Add(Sprite(prefix + i));
		return list;
	}
}
