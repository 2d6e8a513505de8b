/*
 * Compares the player's skill points, free plus spent, with the total earned from experience level
 * and three-star story levels; if short, it raises the free points, calls Buy(null, 10) on every
 * booster shop item, saves the profile and returns false.
 */
using System.Collections.Generic;

public static class SkillPointsChecker {

	public static bool Check () {	
		StoryProgress progress = SingletonGameObject<Profile>.Instance.GetStoryProgress();
		Experience xp = SingletonGameObject<Profile>.Instance.GetExperience();
		
		int skp = xp.GetSkillPoints();
		int spent = SingletonGameObject<Profile>.Instance.GetSkills().GetSummarySkillPoints();
		int summ = 0;

		// E.g. level 5 at 3 points per level gives 15; two earlier levels with max 3 make 17, and
		// levels flagged first-launch are skipped.
		summ += xp.GetLevel() * xp.GetSkillPointsPerLevel();

		for (int i = 0; i < progress.GetCurrentLevel(); ++i)
		{
			if (progress.IsFirstLaunch(i)) {
				continue;
			}

			if (progress.GetLevelProgress(i).GetMaxDone() == 3) {
				summ++;
			}
		}
					
		if (skp + spent >= summ)
		{
			return true;
		}

		// With 17 earned and 10 spent, free points become 7 plus
		// Experience.sm_buySkillPointsCount.
		xp.SetSkillPoints(summ - spent + Experience.sm_buySkillPointsCount);
		
		List<ShopItemBooster> boosters = Singleton<ShopManager>.Instance.GetItems<ShopItemBooster>();
		foreach(ShopItemBooster booster in boosters)
		{
			booster.Buy(null, 10);
		}
		
		SingletonGameObject<Profile>.Instance.SaveAll();

		return false;
	}
}
