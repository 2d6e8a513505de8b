/*
 * Exercises the menu layer through its singletons: the message board's queue and callbacks,
 * connection-error retries, level loading through the empty scene, panel hand-over in the frontend
 * manager, gamepad moves over the single-player shields, a music option kept across a restart, and
 * the drop list's row order. Private fields that a scene's inspector would fill are set by
 * reflection, and CleanBoard and ButtonAtlas give tests an empty board and a one-picture atlas.
 * The larger tests note the shared state they change and put it back at the end.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using SM_Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GuiTests
    {
        /// <summary>
        /// Cancels boards one at a time until none is open, which also drains any queued boards,
        /// then clears the last click so the test starts from no stored result.
        /// </summary>
        internal static MessageBoardManager CleanBoard()
        {
            MessageBoardManager board = SingletonGameObject<MessageBoardManager>.Instance;
            while (board.IsActive())
            {
                board.ClickCancel();
            }
            board.ResetClick();
            return board;
        }

        // A 256x256 atlas with one 64x32 "button" picture, as the scene's inspector fills it.
        private static Atlas ButtonAtlas()
        {
            Atlas atlas = new Atlas();
            // m_textureSize and m_entries are private, so the size is set by reflection and the
            // picture is added to the existing entries list rather than replacing it.
            typeof(Atlas).GetField("m_textureSize", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(atlas, new Vector2(256.0f, 256.0f));
            List<Atlas.Entry> entries = (List<Atlas.Entry>)typeof(Atlas).GetField("m_entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(atlas);
            // Worked: the picture spans 0..64 by 0..32 of the 256 texture, a quarter of its width
            // and an eighth of its height.
            entries.Add(new Atlas.Entry { m_name = "button", m_pixelRect = new Rect(0.0f, 0.0f, 64.0f, 32.0f) });
            return atlas;
        }

        [Fact]
        public void MessageBoardQueuesBoardsAndSilentCancelSkipsTheCallback()
        {
            MessageBoardManager board = CleanBoard();
            int calls = 0;
            // The first board carries a callback that counts its calls; the second has none.
            board.SetActive(MessageBoardManager.Messages.PasswordChanged, 0, 0, (m, s) => ++calls);
            board.SetActive(MessageBoardManager.Messages.MPConnectingToServer);

            // The second board waits behind the first.
            board.ClickCancel();
            // ClickCancel closed the first board without calling its callback, and the queued
            // board then opened.
            Assert.Equal(0, calls);
            Assert.Equal(MessageBoardManager.Messages.MPConnectingToServer, board.GetMessageType());

            // Shown again, the open board is updated, not queued; a waiting board gives way to the
            // next board.
            board.SetActive(MessageBoardManager.Messages.MPConnectingToServer);
            board.SetActive(MessageBoardManager.Messages.PasswordChanged);
            Assert.Equal(MessageBoardManager.Messages.PasswordChanged, board.GetMessageType());
            // Ok closes PasswordChanged and is kept as the state GetMessageState reads; nothing
            // stays queued because the connecting board gave way instead of waiting.
            board.Click(MessageBoardManager.MessageBoardState.Ok);
            Assert.False(board.IsActive());
            Assert.Equal(MessageBoardManager.MessageBoardState.Ok, board.GetMessageState());
        }

        [Fact]
        public void ConnectionErrorRetriesOnOkAndGivesUpOnCancel()
        {
            MessageBoardManager board = CleanBoard();
            ConnectionErrorManager errors = SingletonGameObject<ConnectionErrorManager>.Instance;
            var calls = new List<string>();

            // The board opens with the first pair of actions.
            errors.ShowConnectionError(() => calls.Add("retry1"), () => calls.Add("cancel1"));
            // A second failure while the board is open only replaces the actions.
            errors.ShowConnectionError(() => calls.Add("retry2"), () => calls.Add("cancel2"));
            // Ok runs only the latest retry, retry2, and the first pair never runs.
            board.Click(MessageBoardManager.MessageBoardState.Ok);

            // With false as the last argument, the Ok click below runs cancel3 rather than retry3,
            // as the expected list records.
            errors.ShowConnectionError(() => calls.Add("retry3"), () => calls.Add("cancel3"), false);
            board.Click(MessageBoardManager.MessageBoardState.Ok);

            // Each closing click ran exactly one action, so the list holds two entries.
            Assert.Equal(new List<string> { "retry2", "cancel3" }, calls);
            Assert.False(board.IsActive());
        }

        [Fact]
        public void LoadingScreenUnloadsThenLoadsThroughTheEmptySceneAndKeepsItsParams()
        {
            LoadingScreen loading = SingletonGameObject<LoadingScreen>.Instance;
            var events = new List<string>();
            Action unload = () => events.Add("unload");
            Action empty = () => events.Add("empty");
            Action<string> load = name => events.Add("load " + name);
            loading.EventLevelUnload += unload;
            loading.EventStartLoadingEmptyScene += empty;
            loading.EventLevelLoad += load;
            // The current level is noted so it can be loaded back once the test is done.
            string level = Application.loadedLevelName;

            loading.Load("MainMenu", true, 10, 0);
            Assert.True(loading.IsLoading());
            // GetParam(0) gives back the first param passed to Load, 10.
            Assert.Equal(10, loading.GetParam(0));
            // At most four frames are run, so a load that never ends cannot loop forever.
            for (int i = 0; i < 4 && loading.IsLoading(); ++i)
            {
                Application.RunFrame();
            }

            // The handlers are removed before the old level is loaded back, so that load adds
            // nothing to the list.
            loading.EventLevelUnload -= unload;
            loading.EventStartLoadingEmptyScene -= empty;
            loading.EventLevelLoad -= load;
            Application.LoadLevel(level);
            Application.RunFrame();
            Assert.False(loading.IsLoading());
            // The order shows unloading first, then the empty scene, then the named level.
            Assert.Equal(new List<string> { "unload", "empty", "load MainMenu" }, events);
        }

    
        // A screen with no buttons of its own; the manager hears its presses through its listeners.
        private class Screen : FrontendPanel
        {
            /// <summary>
            /// Counts OnStart calls so the test can see when the manager started this panel.
            /// </summary>
            public int m_starts;

            public Screen()
            {
                // The private button array inside FEButtons is set by reflection to an empty
                // array, so the screen has no buttons.
                m_buttons = new FEButtons();
                typeof(FEButtons).GetField("m_buttons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(m_buttons, new FrontendButton[0]);
            }

            public override void OnStart()
            {
                ++m_starts;
                base.OnStart();
            }

            /// <summary>
            /// With no buttons there is no item to select first.
            /// </summary>
            public override ISelectableItem GetStartSelectableItem()
            {
                return null;
            }

            public override void Draw()
            {
            }

            public void Press(FrontendManager.Panels next)
            {
                // Raises the press through the panel's listeners, naming the next panel, which is
                // how the manager hears it.
                m_listener.CallMethod(i => i.OnButtonPressed(next, FrontendManager.SoundType.MoveForward));
            }
        }

        [Fact]
        public void ButtonPressHidesThePanelThenStartsTheNextOneWhenTheHidingEnds()
        {
            GameObject go = new GameObject("FrontendManager");
            FrontendManager manager = go.AddComponent<FrontendManager>();
            Screen menu = new Screen();
            Screen options = new Screen();
            manager.RegisterPanel(FrontendManager.Panels.MainMenu, menu);
            manager.RegisterPanel(FrontendManager.Panels.Options, options);
            // As the manager's Start does before its first panel.
            manager.JoystickProcessor.Init(SingletonGameObject<JoystickInputController>.Instance, new SimpleDirectionSelector());
            manager.StartFrontend(FrontendManager.Panels.MainMenu);

            // The press starts hiding the menu but leaves it the current panel until the hiding
            // ends.
            menu.Press(FrontendManager.Panels.Options);
            Assert.True(menu.IsHiding());
            Assert.Same(menu, manager.GetCurrentPanel());

            // The menu stays for its second after the choice, then the options start.
            manager.Tick(0.6f);
            // 0.6 s is short of the second, so the options panel has not started.
            Assert.Equal(0, options.m_starts);
            // A further 0.6 s makes 1.2 s, past the second, so the options panel takes over.
            manager.Tick(0.6f);

            Assert.Same(options, manager.GetCurrentPanel());
            Assert.Equal(1, options.m_starts);
            // The new panel records MainMenu as the panel it came from.
            Assert.Equal(FrontendManager.Panels.MainMenu, options.GetPrevPanel());
            UnityEngine.Object.DestroyImmediate(go);
        }

        // Scene content for the single-player menu: its back button.
        private class SingleSceneContent : MonoBehaviour
        {
            /// <summary>
            /// AddComponent fills m_back as a scene's serialized field, so the test uses it at
            /// once.
            /// </summary>
            public FrontendButton m_back;
        }

        [Fact]
        public void GamepadMovesOverTheSinglePlayerShieldsAndPlaysOnlyAnOpenLevel()
        {
            // Private instance fields, used by every reflection call in this test.
            const System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            GameManager game = SingletonGameObject<GameManager>.Instance;
            JoystickInputController pad = SingletonGameObject<JoystickInputController>.Instance;
            StoryProgress story = SingletonGameObject<Profile>.Instance.GetStoryProgress();
            int profileLevel = story.GetCurrentLevel();
            bool padUsed = pad.IsKeyboardJoystickAvailable;
            string loaded = Application.loadedLevelName;
            // Playing a level changes the game's level and mode, a gamepad the cursor's last input:
            // all goes back at the end.
            var restore = new List<Action>();
            // Every private field of the game manager and the cursor controller is captured with
            // its current value; each closure keeps its own field and value to write back at the
            // end.
            foreach (object owner in new object[] { game, SingletonGameObject<CursorController>.Instance })
            {
                foreach (System.Reflection.FieldInfo f in owner.GetType().GetFields(field))
                {
                    object value = f.GetValue(owner);
                    restore.Add(() => f.SetValue(owner, value));
                }
            }
            CleanBoard();
            try
            {
                // The game's levels, the main menu, and a scene whose only screen is the tournament
                // menu; the player is at level 2, so of the chapter's shields 1 and 2 are open, 3 locked.
                typeof(GameManager).GetField("m_scenes", field).SetValue(game, new List<string> { "level00", "level01", "level02", "level03" });
                // MultiplayerTests keeps sm_gameState as a field handle; here it sets the game's
                // state to MainMenu.
                MultiplayerTests.sm_gameState.SetValue(game, GameManager.State.MainMenu);
                story.SetNextLevel(2);
                GameObject go = new GameObject("FrontendManager");
                FrontendManager manager = go.AddComponent<FrontendManager>();
                TournamentMenu single = null;
                // The name check comes first so the tournament menu is kept; every atlas field
                // gets the button atlas and every other panel field is set to null.
                foreach (var f in typeof(FrontendManager).GetFields(field))
                {
                    if (f.Name == "m_tournamentMenu")
                    {
                        single = (TournamentMenu)f.GetValue(manager);
                    }
                    else if (f.FieldType == typeof(Atlas))
                    {
                        f.SetValue(manager, ButtonAtlas());
                    }
                    else if (typeof(FrontendPanel).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(manager, null);
                    }
                }
                FrontendButton back = go.AddComponent<SingleSceneContent>().m_back;
                back.m_textureName = "button";
                // The tournament menu's FEButtons, reached through FrontendPanel's private
                // m_buttons, gets the back button as its only button.
                typeof(FEButtons).GetField("m_buttons", field).SetValue(typeof(FrontendPanel).GetField("m_buttons", field).GetValue(single), new[] { back });
                TournamentTable table = (TournamentTable)typeof(TournamentMenu).GetField("m_table", field).GetValue(single);
                // The table is given a wide position so it has an area to lay its shields out in.
                typeof(TournamentTable).GetField("m_positionWide", field).SetValue(table, new Rect(0.3f, 0.1f, 0.6f, 0.8f));
                Application.RunFrame();
                // Only shield items are kept, in table order, so shields[0], [1] and [2] stand for
                // the chapter's levels 1, 2 and 3.
                List<ISelectableItem> shields = table.GetSelectableItems().FindAll(i => i is TournamentTable.VirtualShieldItem);
                var moves = new List<ISelectableItem>();
                // Every selection change is recorded so the path of the stick can be checked.
                manager.JoystickProcessor.EventItemChanged += moves.Add;

                // A player on a gamepad opens the single-player menu: the table's first shield is selected.
                pad.IsKeyboardJoystickAvailable = true;
                manager.OnButtonPressed(FrontendManager.Panels.Single, FrontendManager.SoundType.LettersOut);
                Application.RunFrame();
                Assert.Equal(SelectionState.Selected, ((TournamentTable.VirtualShieldItem)shields[0]).CurrentState);

                // Right twice to the locked level 3: A plays nothing. Left to level 2: A plays it.
                pad.MoveStick("UILeftStickAxisX", "UILeftStickAxisY", new Vector3i(1, 0, 0), 0.0f);
                Application.RunFrame();
                pad.MoveStick("UILeftStickAxisX", "UILeftStickAxisY", new Vector3i(1, 0, 0), 0.0f);
                pad.PressButton("UIButtonA");
                pad.ReleaseButton("UIButtonA");
                Application.RunFrame();
                // A on the locked shield starts no load.
                Assert.False(SingletonGameObject<LoadingScreen>.Instance.IsLoading());
                pad.MoveStick("UILeftStickAxisX", "UILeftStickAxisY", new Vector3i(-1, 0, 0), 0.0f);
                pad.PressButton("UIButtonA");
                pad.ReleaseButton("UIButtonA");
                Application.RunFrame();

                // The path: right to the second shield, right to the third, left back to the
                // second.
                Assert.Equal(new List<ISelectableItem> { shields[1], shields[2], shields[1] }, moves);
                // A on the open shield put the game in tournament mode.
                Assert.True(game.IsTournament());
                // The load passes through the Empty scene; up to four frames are run until it has
                // left it.
                for (int i = 0; i < 4 && Application.loadedLevelName == "Empty"; ++i)
                {
                    Application.RunFrame();
                }
                // GetLevelName gives the name the loaded scene should carry for level02.
                Assert.Equal(SingletonGameObject<QualityManager>.Instance.GetLevelName("level02"), Application.loadedLevelName);
            }
            finally
            {
                // The level's start needs its scene content: the load stops here, with its listeners.
                SingletonGameObject<LoadingScreen>.FreeInstance();
                // The old level is loaded back, then the pad flag, the story's level and the
                // captured fields are all restored.
                Application.LoadLevel(loaded);
                Application.RunFrame();
                pad.IsKeyboardJoystickAvailable = padUsed;
                story.SetNextLevel(profileLevel);
                restore.ForEach(r => r());
            }
        }

        // Scene content for the options menu: its scroll list's buttons and the music row's two choices.
        private class OptionsSceneContent : MonoBehaviour
        {
            public FrontendButton m_account, m_general, m_help, m_support, m_statistics, m_credits, m_graphics;
            public FrontendCombobox m_musicOn, m_musicOff;
        }

        [Fact]
        public void MusicTurnedOffInTheOptionsOfAFirstRunStaysOffAfterARestart()
        {
            const System.Reflection.BindingFlags field = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            GameObject go = new GameObject("FrontendManager");
            OptionsMenu options = go.AddComponent<FrontendManager>().GetOptionsMenu();
            OptionsSceneContent scene = go.AddComponent<OptionsSceneContent>();
            FEButtons scrollButtons = (FEButtons)typeof(OptionsMenu).GetField("m_scrollButtons", field).GetValue(options);
            FrontendButton[] buttons = { scene.m_account, scene.m_general, scene.m_help, scene.m_support, scene.m_statistics, scene.m_credits, scene.m_graphics };
            Array.ForEach(buttons, b => b.m_textureName = "button");
            // The scroll list's private button array gets the seven scene buttons, each drawn with
            // the atlas's button picture.
            typeof(FEButtons).GetField("m_buttons", field).SetValue(scrollButtons, buttons);
            GeneralOptions general = (GeneralOptions)typeof(OptionsMenu).GetField("m_generalOptions", field).GetValue(options);
            FrontendRadioButton music = (FrontendRadioButton)typeof(GeneralOptions).GetField("m_musicButton", field).GetValue(general);
            // The music row's choices are added in order, on first and off second.
            music.GetItems().AddRange(new[] { scene.m_musicOn, scene.m_musicOff });
            JoystickInputController pad = SingletonGameObject<JoystickInputController>.Instance;
            bool padUsed = pad.IsKeyboardJoystickAvailable;
            // The pad is marked unused for this test and its old flag restored after the menu is
            // destroyed.
            pad.IsKeyboardJoystickAvailable = false;
            // A fresh install.
            SingletonGameObject<Profile>.FreeInstance();
            // Freeing the profile and clearing the storage means the next profile starts with no
            // saved settings.
            BinaryStorage.Clear();
            Application.RunFrame();
            Atlas atlas = ButtonAtlas();
            // The atlas is initialised before the menu's Init takes it, as in the drop-list test.
            atlas.Init();
            options.Init(atlas);
            // Start runs after Init, once the menu holds its atlas.
            options.Start();

            // Without a gamepad in use the menu opens on the general subpanel, which its window
            // draws; the press on the music row comes as the selection's activation.
            music.SetSelectionState(SelectionState.Activated);
            // This single Draw is the only step between the activation and the restart, so the
            // music change is applied and saved within it.
            options.Draw();
            UnityEngine.Object.DestroyImmediate(go);
            pad.IsKeyboardJoystickAvailable = padUsed;

            // Freeing both singletons and running a frame makes the next Instance a new profile
            // read from storage, which is the restart.
            SingletonGameObject<Profile>.FreeInstance();
            Singleton<BinaryStorage>.FreeInstance();
            Application.RunFrame();
            // The new profile reads music as off, so the choice was saved.
            Assert.False(SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsMusicOn());
        }

        [Fact]
        public void DropListSelectingTheShownRowKeepsEveryRowOnce()
        {
            // Three rows and the list's pictures, as the leaderboard's inspector gives them.
            FrontendDropList list = new FrontendDropList();
            List<FrontendDropListButton> rows = new List<FrontendDropListButton>();
            for (int i = 0; i < 3; ++i)
            {
                FrontendDropListButton row = new FrontendDropListButton();
                // SetSerialized from ProfileTests writes a private serialized field; each row is
                // given a font.
                ProfileTests.SetSerialized(row, "m_font", new HUDFont());
                rows.Add(row);
            }
            ProfileTests.SetSerialized(list, "m_buttons", rows);
            foreach (string picture in new[] { "m_backgroundOpen", "m_backgroundClose", "m_arrowTexture" })
            {
                // The open and closed backgrounds and the arrow all use the atlas's one button
                // picture.
                ProfileTests.SetSerialized(list, picture, new HUDTexture("button"));
            }
            Atlas atlas = ButtonAtlas();
            atlas.Init();
            list.Init(atlas);

            list.SetSelectButton(0);
            // Selecting row 0 keeps the order 0, 1, 2.
            Assert.Equal(new[] { 0, 1, 2 }, list.GetSelectableItems().ConvertAll(row => ((FrontendDropListButton)row).GetNumber()));
            list.SetSelectButton(2);
            // Selecting row 2 moves it to the top and keeps the others after it in their old
            // order, 2, 0, 1, each number once.
            Assert.Equal(new[] { 2, 0, 1 }, list.GetSelectableItems().ConvertAll(row => ((FrontendDropListButton)row).GetNumber()));
        }
    }
}
