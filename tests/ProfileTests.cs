/*
 * Tests how player progress persists through the shared BinaryStorage save, and a few game rules
 * that read that progress. The save tests follow one pattern: clear the file, fill in state, save,
 * then free the storage singleton so the next Instance reopens the file as at a new start, and
 * finally load and compare. FreshProfile and SetSerialized prepare state. The first empties the
 * save and resets the profile singleton; the second uses reflection to write fields a scene would
 * normally set. Tests that replace shared singleton state keep the old value and put it back in a
 * finally block, because later tests reuse the same instances.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    using Assert = Xunit.Assert;

    // The save file is one per process, so these tests run one after another.
    [Collection("ProfileSave")]
    public class ProfileTests
    {
        /// <summary>
        /// Builds a hall-of-fame snapshot with one Headcutter trophy. Only the hall level and that
        /// trophy's level vary, so tests compare those two numbers across calls.
        /// </summary>
        private static HallOfFameParsingItem MakeProgress(int hallLevel, int headcutterLevel)
        {
            HallOfFameParsingItem res = new HallOfFameParsingItem();
            res.m_currentHallLevel = hallLevel;
            res.m_maxHallLevel = 10;
            res.m_famePoints = 7;
            HallOfFameParsingItem.TrophyProgress trophy = new HallOfFameParsingItem.TrophyProgress();
            trophy.m_type = Trophy.Trophies.Headcutter;
            trophy.m_currentLevel = headcutterLevel;
            trophy.m_maxLevel = 9;
            res.m_tropheis.Add(trophy);
            return res;
        }

        [Fact]
        public void HallOfFameIsKeptInTheSaveAndMissingKeysFallBack()
        {
            // Starts from an empty save so that no key written by an earlier test is read back
            // here.
            BinaryStorage.Clear();
            BinaryStorage storage = Singleton<BinaryStorage>.Instance;
            Assert.True(storage.IsAvailable());

            HallOfFame hall = new HallOfFame();
            // Passed with true here, and the loaded copy then reports no pending upgrade. The same
            // call with false in the upgrade test leaves an upgrade pending.
            hall.SetHallOfFameProgress(MakeProgress(4, 3), true);
            hall.Save(storage);
            Assert.True(storage.Save());

            // Opened again from the file, as at the next start.
            Singleton<BinaryStorage>.FreeInstance();
            storage = Singleton<BinaryStorage>.Instance;
            Assert.True(storage.IsAvailable());
            HallOfFame loaded = new HallOfFame();
            loaded.Load(storage);

            Assert.Equal(4, loaded.CurrentHallLevel);
            Assert.Equal(3, loaded.GetTrophy(Trophy.Trophies.Headcutter).CurrentLevel);
            // Only Headcutter was saved, so any other trophy comes back null. Keys that were never
            // written return the default passed in, as the -1 and "none" checks below show.
            Assert.Null(loaded.GetTrophy(Trophy.Trophies.Gladiator));
            Assert.False(loaded.IsNeedUpgrade);
            Assert.Equal(-1, storage.GetInt("mp_player_id", -1));
            Assert.Equal("none", storage.GetString("no_such_key", "none"));
        }

        [Fact]
        public void DamagedSaveIsNotTakenAndCompressedCopyIs()
        {
            BinaryStorage.Clear();
            BinaryStorage storage = Singleton<BinaryStorage>.Instance;
            // Create opens a new in-memory save before any key is set, because the file was just
            // cleared.
            storage.Create();
            storage.SetInt("exp_level", 12);
            storage.SetString("name", "Marcus");
            storage.SetBool("sound", true);
            storage.Save();
            // The compressed copy is taken from the good save before the file is damaged, and it
            // is what Load receives later.
            byte[] compressed = storage.GetAsByteArrayCompressed();

            // Nine arbitrary bytes replace the save file, so the next instance finds it
            // unreadable. That instance must report itself unavailable, and its Save must return
            // false.
            File.WriteAllBytes(BinaryStorage.GetFilePath(), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            Singleton<BinaryStorage>.FreeInstance();
            storage = Singleton<BinaryStorage>.Instance;
            Assert.False(storage.IsAvailable());
            Assert.False(storage.Save());

            // Loading from the byte array must restore each typed value: the int, the string and
            // the bool.
            Assert.True(storage.Load(compressed));
            Assert.Equal(12, storage.GetInt("exp_level"));
            Assert.Equal("Marcus", storage.GetString("name"));
            Assert.True(storage.GetBool("sound"));
            BinaryStorage.Clear();
        }

        [Fact]
        public void HallOfFameReportsRaisedTrophiesAndWaitsForUpgrade()
        {
            HallOfFame hall = new HallOfFame();
            // The first report sets the baseline, so it returns null. A second report with the
            // same levels also returns null because no trophy rose.
            Assert.Null(hall.SetHallOfFameProgress(MakeProgress(2, 1), false));
            Assert.False(hall.IsNeedUpgrade);

            Assert.Null(hall.SetHallOfFameProgress(MakeProgress(2, 1), false));
            // Headcutter goes from 1 to 2 and the hall from 2 to 3. Exactly one raised trophy is
            // returned, and an upgrade stays pending until UpgradeHallOfFame runs.
            List<Trophy> raised = hall.SetHallOfFameProgress(MakeProgress(3, 2), false);

            Assert.Single(raised);
            Assert.Equal(Trophy.Trophies.Headcutter, raised[0].Type);
            Assert.True(hall.IsNeedUpgrade);
            hall.UpgradeHallOfFame();
            Assert.False(hall.IsNeedUpgrade);
            // The returned Trophy object is read after the upgrade, and at its new level it is
            // expected to be Bronze.
            Assert.Equal(Trophy.Material.Bronze, raised[0].GetMaterial());
        }
        // Values the scene gives these serialized fields.
        internal static void SetSerialized(object target, string field, object value)
        {
            FieldInfo info = null;
            // GetField does not return private fields declared on a base class, so the loop climbs
            // BaseType until some type in the chain declares the field.
            for (System.Type t = target.GetType(); info == null && t != null; t = t.BaseType)
            {
                info = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            }
            // If no type in the chain declares the field, info is still null and SetValue throws a
            // NullReferenceException at the call site.
            info.SetValue(target, value);
        }

        private static Profile FreshProfile()
        {
            // Clear removes the save and FreeInstance drops the open storage, so the reset and any
            // later save work on a new, empty file.
            BinaryStorage.Clear();
            Singleton<BinaryStorage>.FreeInstance();
            Profile profile = SingletonGameObject<Profile>.Instance;
            // ResetAll returns the profile singleton, which all tests share, to its default
            // values.
            profile.ResetAll();
            return profile;
        }

        [Fact]
        public void TimeshiftOfflineOpponentIsTheFirstOneAboveTheScore()
        {
            // No setup is done, so the data the offline database already holds decides the answer.
            TimeShiftOfflineDB db = SingletonGameObject<TimeShiftManager>.Instance.OfflineDB;

            // For a score of 1000, the opponent returned is expected to total 1500 and to carry a
            // non-empty timeline.
            TimeShiftOfflineDB.OpponentInfo opponent = db.FindOpponent(TimeShiftManager.GameMode.Survival, GameManager.LevelType.Desert, 2, 1000);

            Assert.Equal(1500, opponent.m_totalScore);
            Assert.NotEmpty(opponent.m_timeLine);
        }

        [Fact]
        public void ExperiencePastTheThresholdRaisesTheLevel()
        {
            Profile profile = FreshProfile();
            Experience experience = profile.GetExperience();
            // The thresholds replace the scene's values: 100 to leave level 0, then 300 and 600
            // for the next two levels.
            SetSerialized(experience, "m_expForLvl", new List<int> { 100, 300, 600, 1000 });
            int skillPoints = experience.GetSkillPoints();

            // 60 is below the first threshold of 100, so AddExperience returns false and the level
            // stays 0.
            Assert.False(experience.AddExperience(60));
            Assert.Equal(0, experience.GetLevel());
            // 60 + 90 = 150 passes 100, giving level 1 with 150 - 100 = 50 left over and one
            // level's worth of skill points added.
            Assert.True(experience.AddExperience(90));
            Assert.Equal(1, experience.GetLevel());
            Assert.Equal(50, experience.GetExperience());
            Assert.Equal(skillPoints + experience.GetSkillPointsPerLevel(), experience.GetSkillPoints());

            // One large gain carries over through two thresholds.
            Assert.True(experience.AddExperience(900));
            // 50 + 900 = 950. Spending 300 reaches level 2 and spending 600 more reaches level 3,
            // which leaves 50.
            Assert.Equal(3, experience.GetLevel());
            Assert.Equal(50, experience.GetExperience());
        }

        [Fact]
        public void ArenaExperiencePromotionWithAFractionalBonusRaisesTheExperienceByIt()
        {
            // The promotions belong to the shared profile, so the current list is copied first and
            // put back in finally.
            Promotions promotions = SingletonGameObject<Profile>.Instance.GetPromotions();
            List<PromotionDesc> before = new List<PromotionDesc>(promotions.GetPromotions());
            // A promotion as the server lists it: half as much experience again.
            PromotionDesc bonus = PromotionDesc.CreateFromDictionaryBase("{\"promotion_id\": 5, \"type\": \"ArenaExperience\", \"end_time\": \"2099-01-01 00:00:00\", \"bonus_coeficient\": 1.5}".DictionaryFromJson());
            try
            {
                // NotNull checks that the parsed JSON produced a promotion before it is installed.
                Assert.NotNull(bonus);
                promotions.PromotionsList = new List<PromotionDesc> { bonus };
                // With only this promotion active, 100 experience times the 1.5 coefficient gives
                // 150.
                Assert.Equal(150.0f, promotions.GetExpWithPromotions(100.0f));
            }
            finally
            {
                promotions.PromotionsList = before;
            }
        }

        [Fact]
        public void GrantedAchievementIsKeptAfterSaveAndLoad()
        {
            BinaryStorage.Clear();
            Singleton<BinaryStorage>.FreeInstance();
            // Create opens a new, empty save on a fresh storage instance before the achievements
            // read their progress from it.
            Singleton<BinaryStorage>.Instance.Create();
            CaloriesAchievement calories = new CaloriesAchievement();
            SetSerialized(calories, "m_achievementID", "ach_calories");
            SetSerialized(calories, "m_caloriesToAchieve", 100);
            Achievements progress = new Achievements();
            progress.GetAchievementsProgress(new List<Achievement> { calories });
            // 60 stays under the target of 100, and the following call of 120 passes it.
            calories.OnWeightLoss(60);
            Assert.False(calories.IsAchieved());

            calories.OnWeightLoss(120);
            Assert.True(calories.IsAchieved());
            // ReportAchieve runs before the storage's Save, so the achieved state is in the file
            // that is read below.
            progress.ReportAchieve(calories);
            Assert.True(Singleton<BinaryStorage>.Instance.Save());

            // Next start: the save is read from the file into new achievements.
            Singleton<BinaryStorage>.FreeInstance();
            CaloriesAchievement loaded = new CaloriesAchievement();
            SetSerialized(loaded, "m_achievementID", "ach_calories");
            // Only the id is set on the new achievement, so IsAchieved can come only from the
            // loaded save and not from any calorie count.
            new Achievements().GetAchievementsProgress(new List<Achievement> { loaded });
            Assert.True(loaded.IsAchieved());
            BinaryStorage.Clear();
        }

        [Fact]
        public void AchievementIsFoundByItsIdBeforeItsGameBegins()
        {
            // A boss kill counts in game, so nothing gives it its display name before a game begins.
            bool made = AchievementManager.TryInstance == null;
            Achievement kill = AchievementManager.Instance.BossAchievements.GetAchiements()[0];
            string id = kill.GetAchievementId();
            // The first boss achievement's id is swapped for a known one and restored in finally,
            // because the instance is shared.
            SetSerialized(kill, "m_achievementID", "ach_kill_kaysan");
            try
            {
                // Assert.Same requires the lookup to return that very object, not an equal copy.
                Assert.Same(kill, AchievementManager.Instance.GetAchievement("ach_kill_kaysan"));
            }
            finally
            {
                SetSerialized(kill, "m_achievementID", id);
                if (made)
                {
                    AchievementManager.FreeInstance();
                }
            }
        }

        [Fact]
        public void HelmetCollectedFromACutOffHeadIsKeptAfterSaveAndLoad()
        {
            Profile profile = FreshProfile();
            // The private list of helmet names, which the scene normally fills, is replaced with
            // two names for this test and restored in finally.
            FieldInfo names = typeof(Profile).GetField("m_namesAllAIHelmets", BindingFlags.Instance | BindingFlags.NonPublic);
            object sceneNames = names.GetValue(profile);
            names.SetValue(profile, new List<string> { "helmet_gaul", "helmet_thracian" });
            try
            {
                profile.GetStatistics().GetCollectedHelmetsFromCutoffHeads().Add("helmet_gaul");
                Assert.True(profile.SaveAll());

                // Next start: the save is read from the file.
                Singleton<BinaryStorage>.FreeInstance();
                Assert.True(profile.LoadAll());

                // Equal compares the loaded collection as a sequence, so it must hold exactly one
                // entry.
                Assert.Equal(new[] { "helmet_gaul" }, profile.GetStatistics().GetCollectedHelmetsFromCutoffHeads());
            }
            finally
            {
                profile.GetStatistics().GetCollectedHelmetsFromCutoffHeads().Clear();
                names.SetValue(profile, sceneNames);
                BinaryStorage.Clear();
            }
        }

        [Fact]
        public void RegisterPromptFlagAndStoryResetAreKeptAfterSaveAndLoad()
        {
            Profile profile = FreshProfile();
            GameManager game = SingletonGameObject<GameManager>.Instance;
            // GameManager's private scene list is swapped for two levels during the test and
            // restored in finally.
            FieldInfo scenes = typeof(GameManager).GetField("m_scenes", BindingFlags.Instance | BindingFlags.NonPublic);
            object sceneList = scenes.GetValue(game);
            scenes.SetValue(game, new List<string> { "level00", "level01" });
            try
            {
                profile.GetCurrentSettings().NeedShowForPlayerMessageAboutRegister = false;
                // Level 1 gets progress before the save, so IsFirstLaunch(1) being true after
                // loading shows that the reset itself was saved.
                profile.GetStoryProgress().SetLevelProgress(1, new StarCollector.Progress(3));
                Assert.True(profile.SaveAll());
                // The debug menu's story reset, then the next start reads the save from the file.
                new StoryResetItem(null, "Reset Story").Choose();
                Singleton<BinaryStorage>.FreeInstance();
                Assert.True(profile.LoadAll());

                Assert.False(profile.GetCurrentSettings().NeedShowForPlayerMessageAboutRegister);
                Assert.True(profile.GetStoryProgress().IsFirstLaunch(1));
            }
            finally
            {
                scenes.SetValue(game, sceneList);
                // The profile is reset again so that the cleared story and the register flag do
                // not carry into later tests.
                FreshProfile();
                BinaryStorage.Clear();
            }
        }

        [Fact]
        public void FirstPlayDayIsKeptAfterSaveAndLoadInAnotherLocale()
        {
            Profile profile = FreshProfile();
            // The current thread's culture is kept so that finally can restore it.
            CultureInfo culture = CultureInfo.CurrentCulture;
            System.DateTime dayBegin = new System.DateTime(2026, 3, 25);
            try
            {
                // Saving under de-DE and loading under en-US checks that the stored day does not
                // depend on the culture's date format.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                profile.GetStatistics().GetGeneral().SetDayBegin(dayBegin);
                Assert.True(profile.SaveAll());

                // The device's language changed before the next start.
                CultureInfo.CurrentCulture = new CultureInfo("en-US");
                Singleton<BinaryStorage>.FreeInstance();
                Assert.True(profile.LoadAll());

                Assert.Equal(dayBegin, profile.GetStatistics().GetGeneral().GetDayBegin());
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
                BinaryStorage.Clear();
            }
        }

        [Fact]
        public void DiscountForAnItemMissingFromTheShopLeavesTheOtherDiscountsApplied()
        {
            Profile profile = FreshProfile();
            // The shop listens to the promotions of the profile it started with, which an earlier
            // test may have replaced: it starts again with this one.
            Singleton<ShopManager>.FreeInstance();
            ShopItemArmor armor = Singleton<ShopManager>.Instance.GetItems<ShopItemArmor>()[0];
            // This discount is listed before the armor's and sets no price. The armor's price of 1
            // must still be read through it.
            PromotionDiscountDesc ignored = new PromotionDiscountDesc();
            ignored.ShopItemId = 301;
            // Both discounts end a day from now, so they count as active when the list is set.
            ignored.SetEndTime(System.DateTime.Now.AddDays(1));
            PromotionDiscountDesc discount = new PromotionDiscountDesc();
            discount.ShopItemId = armor.m_id;
            discount.DiscountedGoldPrice = 1;
            discount.SetEndTime(System.DateTime.Now.AddDays(1));
            try
            {
                profile.GetPromotions().PromotionsList = new List<PromotionDesc> { ignored, discount };

                Assert.Equal(1, armor.DiscountedGoldPrice);
            }
            finally
            {
                // ResetPromotions clears the profile's list so that no discount carries into later
                // tests.
                profile.GetPromotions().ResetPromotions();
            }
        }

        [Fact]
        public void BuyingInTheWorkshopTakesThePriceOrOffersGold()
        {
            Profile profile = FreshProfile();
            // CleanBoard returns the message board with no message showing, so the Ok clicks below
            // answer only this test's prompts.
            MessageBoardManager board = GuiTests.CleanBoard();
            ShopManager shop = Singleton<ShopManager>.Instance;
            ShopItemArmor armor = shop.GetItems<ShopItemArmor>()[0];
            ShopItemHelmet helmet = shop.GetItems<ShopItemHelmet>()[0];
            WorkshopScreen workshop = new WorkshopScreen();
            workshop.ReloadItems();
            // AddGold takes the difference from the current balance, so gold becomes armor price
            // plus helmet price minus 1. With prices of 200 and 150, that is 349.
            profile.GetMoney().AddGold(armor.GoldPrice + helmet.GoldPrice - 1 - profile.GetMoney().GetGold());

            workshop.ShowItem(armor.m_id);
            workshop.BuyCurrent();
            board.Click(MessageBoardManager.MessageBoardState.Ok);
            // Clicking Ok completes the armor purchase and leaves helmet price minus 1, for
            // example 149.
            Assert.Equal(helmet.GoldPrice - 1, profile.GetMoney().GetGold());
            Assert.True(profile.GetInventory().IsOwned(armor.m_id));

            // One gold short: the helmet is refused, nothing is taken and gold is offered.
            workshop.ShowItem(helmet.m_id);
            workshop.BuyCurrent();
            board.Click(MessageBoardManager.MessageBoardState.Ok);
            Assert.Equal(helmet.GoldPrice - 1, profile.GetMoney().GetGold());
            Assert.False(profile.GetInventory().IsOwned(helmet.m_id));
            Assert.Equal(MessageBoardManager.Messages.BuyGoldMessageBuyItem, board.GetMessageType());
            // The failed purchase leaves the buy-gold offer showing, so it is cancelled to clear
            // the board for later tests.
            board.ClickCancel();
        }
    }
}
