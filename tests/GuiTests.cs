using System;
using System.Collections.Generic;
using SM_Core;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class GuiTests
    {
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

        [Fact]
        public void MessageBoardReturnsThePressedAnswerThroughItsCallback()
        {
            MessageBoardManager board = CleanBoard();
            var answers = new List<KeyValuePair<MessageBoardManager.Messages, MessageBoardManager.MessageBoardState>>();

            board.SetActive(MessageBoardManager.Messages.ExitGame, 0, 0,
                (msg, state) => answers.Add(new KeyValuePair<MessageBoardManager.Messages, MessageBoardManager.MessageBoardState>(msg, state)));

            Assert.True(board.IsActive());
            Assert.Equal(MessageBoardManager.MessageBoardState.Number, board.GetMessageState());
            List<KeyValuePair<Rect, MessageBoardManager.MessageBoardState>> buttons = board.GetButtons();
            Assert.Equal(2, buttons.Count);

            // A press beside the buttons answers nothing; a press on the second one cancels.
            Assert.False(board.PressAt(new Vector2(1.0f, 1.0f)));
            Assert.True(board.PressAt(buttons[1].Key.center));

            Assert.False(board.IsActive());
            Assert.Single(answers);
            Assert.Equal(MessageBoardManager.Messages.ExitGame, answers[0].Key);
            Assert.Equal(MessageBoardManager.MessageBoardState.Cancel, answers[0].Value);
            Assert.Equal(MessageBoardManager.MessageBoardState.Cancel, board.GetMessageState());
            // Draw reports the answer once.
            Assert.True(board.Draw(false));
            Assert.False(board.Draw(false));
        }

        [Fact]
        public void MessageBoardQueuesBoardsAndSilentCancelSkipsTheCallback()
        {
            MessageBoardManager board = CleanBoard();
            int calls = 0;
            board.SetActive(MessageBoardManager.Messages.PasswordChanged, 0, 0, (m, s) => ++calls);
            board.SetActive(MessageBoardManager.Messages.MPConnectingToServer);

            // The second board waits behind the first.
            board.ClickCancel();
            Assert.Equal(0, calls);
            Assert.Equal(MessageBoardManager.Messages.MPConnectingToServer, board.GetMessageType());

            // Shown again, the open board is updated, not queued; a waiting board gives way to the
            // next board.
            board.SetActive(MessageBoardManager.Messages.MPConnectingToServer);
            board.SetActive(MessageBoardManager.Messages.PasswordChanged);
            Assert.Equal(MessageBoardManager.Messages.PasswordChanged, board.GetMessageType());
            board.ClickOk();
            Assert.False(board.IsActive());
            Assert.Equal(MessageBoardManager.MessageBoardState.Ok, board.GetMessageState());
        }

        [Fact]
        public void LabelFitsItsFontToItsRectAndPlacesItselfInAnotherRect()
        {
            // 1280x720 screen: the label is 640 by 72 pixels.
            HUDLabel label = new HUDLabel(string.Empty, new Vector4(0.25f, 0.5f, 0.5f, 0.1f));
            label.Init();
            Assert.Equal(new Rect(320.0f, 360.0f, 640.0f, 72.0f), label.GetRect());

            // The line height bounds a short text (72 / 1.2 = 60), the width a long one:
            // 40 glyphs of 0.55 of the size in 640 pixels give 29.
            label.SetText("0123456789");
            Assert.Equal(60, label.GetGuiStyle().fontSize);
            label.SetText(new string('x', 40));
            Assert.Equal(29, label.GetGuiStyle().fontSize);

            // A fixed sample keeps the size whatever the text.
            label.CalcFixedFont("8");
            label.SetText(new string('x', 80));
            Assert.Equal(60, label.GetGuiStyle().fontSize);

            Assert.Equal(new Rect(150.0f, 80.0f, 100.0f, 4.0f), label.GetRelativeRect(new Rect(100.0f, 60.0f, 200.0f, 40.0f)));
        }

        [Fact]
        public void TextureTakesItsHeightFromTheAtlasPictureAspect()
        {
            var entries = new List<Atlas.Entry> { new Atlas.Entry("icon", new Rect(0.0f, 0.0f, 128.0f, 64.0f)) };
            Atlas atlas = new Atlas(null, new Vector2(512.0f, 256.0f), entries);
            atlas.Init();

            Atlas.Entry entry = atlas.GetEntry("ICON");
            Assert.Equal(2.0f, entry.m_sizeCoef);
            Assert.Equal(new Rect(0.0f, 0.75f, 0.25f, 0.25f), entry.m_textCoords);
            Assert.Null(atlas.GetEntry("missing"));

            HUDTexture texture = new HUDTexture("icon");
            Assert.True(texture.Init(atlas));
            texture.SetPos(new Vector3(0.5f, 0.5f, 0.1f));
            Assert.Equal(new Rect(640.0f, 360.0f, 128.0f, 64.0f), texture.GetRect());
            Assert.Equal(new Rect(200.0f, 150.0f, 20.0f, 10.0f), texture.GetRelativeRect(new Rect(100.0f, 100.0f, 200.0f, 100.0f)));
            Assert.False(new HUDTexture("missing").Init(atlas));
        }

        [Fact]
        public void EditTakesTypedKeysOnlyWhileFocused()
        {
            HUDEdit edit = new HUDEdit();
            edit.Init();
            Assert.False(edit.TypeKey(KeyCode.B, false));

            edit.SetFocus(true);
            edit.TypeKey(KeyCode.B, true);
            edit.TypeKey(KeyCode.O, false);
            edit.TypeKey((KeyCode)'2', true);
            edit.TypeKey(KeyCode.Y, false);
            edit.TypeKey(KeyCode.Backspace, false);
            Assert.False(edit.TypeKey(KeyCode.UpArrow, false));
            Assert.Equal("Bo@", edit.GetText());

            edit.SetText(new string('a', 40));
            Assert.Equal(32, edit.GetText().Length);
            edit.SetFocus(false);
        }

        [Fact]
        public void ConnectionErrorRetriesOnOkAndGivesUpOnCancel()
        {
            MessageBoardManager board = CleanBoard();
            ConnectionErrorManager errors = SingletonGameObject<ConnectionErrorManager>.Instance;
            var calls = new List<string>();

            errors.ShowConnectionError(() => calls.Add("retry1"), () => calls.Add("cancel1"));
            // A second failure while the board is open only replaces the actions.
            errors.ShowConnectionError(() => calls.Add("retry2"), () => calls.Add("cancel2"));
            board.ClickOk();

            errors.ShowConnectionError(() => calls.Add("retry3"), () => calls.Add("cancel3"), false);
            board.ClickOk();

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

            loading.Load("MainMenu", true, 10, 0);
            Assert.True(loading.IsLoading());
            Assert.Equal(10, loading.GetParam(0));
            for (int i = 0; i < 4 && loading.IsLoading(); ++i)
            {
                Application.RunFrame();
            }

            loading.EventLevelUnload -= unload;
            loading.EventStartLoadingEmptyScene -= empty;
            loading.EventLevelLoad -= load;
            Assert.False(loading.IsLoading());
            Assert.Equal(new List<string> { "unload", "empty", "load MainMenu" }, events);
        }

        private class Item : ISelectableItem
        {
            private readonly Rect m_rect;
            public bool m_available = true;
            public event Action<ISelectableItem> EventAvailableForSelectChanged { add { } remove { } }

            public Item(float x, float y)
            {
                m_rect = new Rect(x - 10.0f, y - 10.0f, 20.0f, 20.0f);
            }

            public Vector3 GetPosition() { return m_rect.center; }
            public Rect GetRect() { return m_rect; }
            public void SetSelectionState(SelectionState state) { }
            public bool IsAvailableForSelect() { return m_available; }
        }

        [Fact]
        public void GamepadMovePicksTheNearestAvailableItemInItsDirection()
        {
            var from = new Item(100.0f, 100.0f);
            var rightFar = new Item(300.0f, 100.0f);
            var rightNear = new Item(200.0f, 100.0f);
            var rightAskew = new Item(150.0f, 200.0f);
            var items = new List<ISelectableItem> { from, rightFar, rightNear, rightAskew };
            var selector = new SimpleDirectionSelector();

            Assert.Same(rightNear, selector.GetNext(from, items, new Vector3i(1, 0, 0)));
            rightNear.m_available = false;
            Assert.Same(rightFar, selector.GetNext(from, items, new Vector3i(1, 0, 0)));
            Assert.Same(from, selector.GetNext(from, items, new Vector3i(-1, 0, 0)));
            // The mouse gives bottom-left coordinates: y 620 on a 720 high screen is GUI y 100.
            Assert.Same(rightFar, selector.GetBottom(from, items, new Vector3i(300, 620, 0)));
        }

        [Fact]
        public void SliderStepsOnItsButtonsAndRepeatsWhileHeld()
        {
            JoystickInputController controller = SingletonGameObject<JoystickInputController>.Instance;
            JoystickSliderScroll slider = new JoystickSliderScroll();
            var steps = new List<int>();
            slider.SetAxisName(new KeyValuePair<string, int>("UIButtonLB", 1), new KeyValuePair<string, int>("UITriggers", -1));
            slider.EventSlideMove += steps.Add;
            slider.StartReaction(controller);

            controller.PressButton("UIButtonLB");
            slider.TickSlide(0.3f);
            controller.ReleaseButton("UIButtonLB");
            slider.TickSlide(0.3f);
            controller.MoveTrigger("UITriggers", new Vector3i(0, 0, -1), 0.0f);
            controller.MoveTrigger("UITriggers", new Vector3i(0, 0, 1), 0.0f);
            slider.StopReaction(controller);
            controller.PressButton("UIButtonLB");

            Assert.Equal(new List<int> { -1, -1, 1 }, steps);
        }
    
        // A screen with no buttons of its own; the manager hears its presses through its listeners.
        private class Screen : FrontendPanel
        {
            public int m_starts;

            public Screen()
            {
                m_buttons = new FEButtons();
                typeof(FEButtons).GetField("m_buttons", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .SetValue(m_buttons, new FrontendButton[0]);
            }

            public override void OnStart()
            {
                ++m_starts;
                base.OnStart();
            }

            public override ISelectableItem GetStartSelectableItem()
            {
                return null;
            }

            public override void Draw()
            {
            }

            public void Press(FrontendManager.Panels next)
            {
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

            menu.Press(FrontendManager.Panels.Options);
            Assert.True(menu.IsHiding());
            Assert.Same(menu, manager.GetCurrentPanel());

            // The menu stays for its second after the choice, then the options start.
            manager.Tick(0.6f);
            Assert.Equal(0, options.m_starts);
            manager.Tick(0.6f);

            Assert.Same(options, manager.GetCurrentPanel());
            Assert.Equal(1, options.m_starts);
            Assert.Equal(FrontendManager.Panels.MainMenu, options.GetPrevPanel());
            UnityEngine.Object.DestroyImmediate(go);
        }

        [Fact]
        public void SinglePlayerButtonOpensTheTournamentMenu()
        {
            GameObject go = new GameObject("FrontendManager");
            FrontendManager manager = go.AddComponent<FrontendManager>();
            // A scene whose only screen is the tournament menu.
            FrontendPanel single = null;
            foreach (var field in typeof(FrontendManager).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance))
            {
                if (field.Name == "m_tournamentMenu")
                {
                    single = (FrontendPanel)field.GetValue(manager);
                }
                else if (typeof(FrontendPanel).IsAssignableFrom(field.FieldType))
                {
                    field.SetValue(manager, null);
                }
            }
            Application.RunFrame();

            // FEMainMenu's single-player button.
            manager.OnButtonPressed(FrontendManager.Panels.Single, FrontendManager.SoundType.LettersOut);
            single.Draw();

            Assert.Same(single, manager.GetCurrentPanel());
            UnityEngine.Object.DestroyImmediate(go);
        }

        // Scene content for the single-player menu: its back button.
        private class SingleSceneContent : MonoBehaviour
        {
            public FrontendButton m_back;
        }

        [Fact]
        public void GamepadMovesOverTheSinglePlayerShieldsAndPlaysOnlyAnOpenLevel()
        {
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
                typeof(GameManager).GetField("m_state", field).SetValue(game, GameManager.State.MainMenu);
                story.SetNextLevel(2);
                GameObject go = new GameObject("FrontendManager");
                FrontendManager manager = go.AddComponent<FrontendManager>();
                TournamentMenu single = null;
                foreach (var f in typeof(FrontendManager).GetFields(field))
                {
                    if (f.Name == "m_tournamentMenu")
                    {
                        single = (TournamentMenu)f.GetValue(manager);
                    }
                    else if (f.FieldType == typeof(Atlas))
                    {
                        f.SetValue(manager, new Atlas(null, new Vector2(256.0f, 256.0f), new List<Atlas.Entry> { new Atlas.Entry("button", new Rect(0.0f, 0.0f, 64.0f, 32.0f)) }));
                    }
                    else if (typeof(FrontendPanel).IsAssignableFrom(f.FieldType))
                    {
                        f.SetValue(manager, null);
                    }
                }
                FrontendButton back = go.AddComponent<SingleSceneContent>().m_back;
                back.m_textureName = "button";
                typeof(FEButtons).GetField("m_buttons", field).SetValue(typeof(FrontendPanel).GetField("m_buttons", field).GetValue(single), new[] { back });
                TournamentTable table = (TournamentTable)typeof(TournamentMenu).GetField("m_table", field).GetValue(single);
                typeof(TournamentTable).GetField("m_positionWide", field).SetValue(table, new Rect(0.3f, 0.1f, 0.6f, 0.8f));
                Application.RunFrame();
                List<ISelectableItem> shields = table.GetSelectableItems().FindAll(i => i is TournamentTable.VirtualShieldItem);
                var moves = new List<ISelectableItem>();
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
                Assert.False(SingletonGameObject<LoadingScreen>.Instance.IsLoading());
                pad.MoveStick("UILeftStickAxisX", "UILeftStickAxisY", new Vector3i(-1, 0, 0), 0.0f);
                pad.PressButton("UIButtonA");
                pad.ReleaseButton("UIButtonA");
                Application.RunFrame();

                Assert.Equal(new List<ISelectableItem> { shields[1], shields[2], shields[1] }, moves);
                Assert.True(game.IsTournament());
                Assert.Equal(SingletonGameObject<QualityManager>.Instance.GetLevelName("level02"), SingletonGameObject<LoadingScreen>.Instance.GetLevelName());
            }
            finally
            {
                // The level's start needs its scene content: the load stops here, with its listeners.
                SingletonGameObject<LoadingScreen>.FreeInstance();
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
            typeof(FEButtons).GetField("m_buttons", field).SetValue(scrollButtons, buttons);
            GeneralOptions general = (GeneralOptions)typeof(OptionsMenu).GetField("m_generalOptions", field).GetValue(options);
            FrontendRadioButton music = (FrontendRadioButton)typeof(GeneralOptions).GetField("m_musicButton", field).GetValue(general);
            music.GetItems().AddRange(new[] { scene.m_musicOn, scene.m_musicOff });
            SingletonGameObject<JoystickInputController>.Instance.IsKeyboardJoystickAvailable = false;
            // A fresh install.
            SingletonGameObject<Profile>.FreeInstance();
            BinaryStorage.Clear();
            Application.RunFrame();
            Atlas atlas = new Atlas(null, new Vector2(256.0f, 256.0f), new List<Atlas.Entry> { new Atlas.Entry("button", new Rect(0.0f, 0.0f, 64.0f, 32.0f)) });
            atlas.Init();
            options.Init(atlas);
            options.Start();

            // Without a gamepad in use the menu opens on the general subpanel, which its window
            // draws; the press on the music row comes as the selection's activation.
            music.SetSelectionState(SelectionState.Activated);
            options.Draw();
            UnityEngine.Object.DestroyImmediate(go);

            SingletonGameObject<Profile>.FreeInstance();
            Singleton<BinaryStorage>.FreeInstance();
            Application.RunFrame();
            Assert.False(SingletonGameObject<Profile>.Instance.GetCurrentSettings().IsMusicOn());
        }
}
}
