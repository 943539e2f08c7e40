using UnityEngine;

// The "loading" scene: the progress bar and the walking bones (logo sounds); makes the kept objects on the first start.
public static class LoadingScene
{
	public static void Build()
	{
		SharedDialogs.Kept();
		SharedDialogs.Steam();
		GameObject canvas = SharedDialogs.Root("obj_canvas");
		Loading loading = Scene.Add<Loading>("obj_loading", canvas);
		Scene.Image(canvas, "spr_loading_bar", 600f, 40f, 0f, -200f);
		loading.progressFill = Scene.Image(canvas, "spr_loading_fill", 600f, 40f, 0f, -200f);
		loading.progressPercent = Scene.Text(canvas, "txt_loading_percent", "", 0f, -260f);
		GameObject bones = Scene.Image(canvas, "spr_loading_bones", 200f, 200f).gameObject;
		loading.mainAnimator = Scene.Anim(bones, "walk", true, "SoundFxStart", "ThemeStart");
		LogoBonesAnims logo = Scene.Add<LogoBonesAnims>(bones);
		logo.sound = Scene.Audio(bones, "aud_logo_bones");
		logo.theme = Scene.Audio(bones, "aud_logo_theme", "musik");
	}
}
