using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	// Job 1: the loading screen opens the menu with the level pages of profile 1.
	[Fact]
	public void LoadingOpensTheMenuWithTheLevelPages()
	{
		string shown = Play.NewGame();
		Assert.Contains("scene: loading", shown);
		Assert.Equal("menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// A fresh save opens only level 1; all 60 buttons exist and worlds 2 to 4 are locked.
		Assert.Contains("levels: 60 buttons, open 1, keys 1-60, locked worlds 2 3 4", shown);
		Assert.Equal("World 1", Play.Text("txt_pages_caption"));
		Assert.False(Play.Get<Button>("btn_lvl_2").interactable);
	}
}
