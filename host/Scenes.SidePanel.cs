using UnityEngine;

/// <summary>
/// Level_Infinite's side menu: SidePanel (it pushes the camera aside and adds the web view itself), its sub-panels
/// (entry 999's is SelectBoard's page of board buttons, fading in), the share controller, the answer caches and the
/// MailChimp plugin.
/// </summary>
public static partial class Scenes {
	static void SidePanel(InfiniteRunnerSpawnerCat spawner) {
		spawner.bossPacks = spawner.bossPacks ?? new InfiniteRunnerSpawnerCat.BossPack[0];
		Add<FeedbackFormCacher>("FeedbackFormCacher"); Add<GAD7SendCacher>("GAD7SendCacher"); Add<MailChimpCore>("MailChimpCore");
		Transform menu = new GameObject("Menu").transform;
		SidePanel sp = Put("SidePanel", menu, 0, 0, typeof(SidePanel)).GetComponent<SidePanel>();
		sp.cameraTrans = UnityEngine.Camera.main.transform;
		sp.gameStarter = Object.FindObjectOfType<GameStarter>();
		sp.gameStarter.practiceMode = sp.gameStarter.practiceMode ?? Put("PracticeMode", null, 0, 0, typeof(ScrollPanelBase)).GetComponent<ScrollPanelBase>();
		sp.sharing = Add<SharingController>("Sharing");
		sp.webviewPanels = new ScrollPanelBase[0];
		sp.panels = new ScrollPanelBase[4];
		for (int i = 0; i < 4; i++) sp.panels[i] = Put("SubPanel" + i, menu, 0, 0, i == 2 ? typeof(ScrollPanelFader) : typeof(ScrollPanelBase)).GetComponent<ScrollPanelBase>();

		SelectBoard sb = sp.panels[2].gameObject.AddComponent<SelectBoard>();
		sb.spawner = spawner; sb.sidePanel = sp;
		sb.firstBtn = Put("BoardBtn", sb.transform, 0, 500, typeof(SelectBoardBtn));
		SelectBoardBtn btn = sb.firstBtn.GetComponent<SelectBoardBtn>();
		btn.parentController = sb; btn.btnText = Label("BoardName", btn.transform);
	}
}
