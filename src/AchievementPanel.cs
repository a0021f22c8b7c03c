using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One achievement's card. An achievement has three tiers; claimedStatus counts the tiers already
/// paid (0 to 3), and the card always shows the next tier to reach.
/// </summary>
public class AchievementPanel : MonoBehaviour {
	public Text description;
	public Text progressText;
	public Image progressBar;
	/// <summary>One star per tier (3), shown once that tier is claimed.</summary>
	public Image[] tierStars;
	public Text rewardText;
	public GameObject claimButton;

	private QuestController.Achievement achievement;

	public void SetAchievement(QuestController.Achievement _achievement){
		achievement = _achievement;
	}

	/// <summary>
	/// The reward of the next claim, as QuestController.DoAchievement pays it: 1, 3 then 5 gems.
	/// </summary>
	static int Reward(int claimedStatus){
		return claimedStatus > 1 ? 5 : claimedStatus > 0 ? 3 : 1;
	}

	public void Refresh(){
		int claimed = achievement.claimedStatus.content;
		// Once every tier is claimed the card keeps showing the last one, full.
		int target = achievement.qty [Mathf.Min (claimed, achievement.qty.Length - 1)];
		string text = Localization.GetText ("quests_achievements_new", achievement.localizationIndex.Item1);
		if (achievement.localizationIndex.Item2 != -1) {
			text = text.Replace ("{y}", Localization.GetText (QuestController.GetLocalizationIndex (achievement.objective), achievement.localizationIndex.Item2));
		}
		description.text = text.Replace ("{x}", "" + target);

		int progress = Mathf.Min (achievement.progression.content, target);
		progressText.text = progress + " / " + target;
		progressBar.fillAmount = (float)progress / (float)target;

		for (int i = 0; i < tierStars.Length; i++) {
			tierStars [i].enabled = i < claimed;
		}

		bool done = claimed >= achievement.qty.Length;
		rewardText.enabled = !done;
		rewardText.text = "" + Reward (claimed);

		bool claimable = !done && achievement.progression.content >= achievement.qty [claimed];
		if (claimButton.activeSelf != claimable)
			claimButton.SetActive (claimable);
	}

	/// <summary>
	/// The claim button: pays the tier, flies the gems to the counter, then redraws the (re-sorted)
	/// achievements and the menu badges.
	/// </summary>
	public void Claim(){
		WoloAudio.WEvent ("button");
		int gems = QuestController.instance.DoAchievement (achievement.id);
		if (gems > 0)
			GameControl.instance.coinsController.StartAnim (1, claimButton.transform.position, gems);
		QuestController.instance.RefreshAchievementsPanel (true);
		GameControl.instance.RefreshNotified ();
	}
}
