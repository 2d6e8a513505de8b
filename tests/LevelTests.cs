/*
 * Tests level-side game logic without loading a scene. The areas covered are pause and slow-motion
 * control of Time.timeScale, scenario incidents with their conditions and actions, and damage and
 * death on a minimal Character. They also cover traps, potions, extra health, boosters, cutter
 * statues and a star condition. Fixtures are built by hand, and reflection fills the private
 * fields that a scene's inspector or a prefab would set. Where time must pass, engine frames are
 * run with Application.RunFrame. Several tests save a shared singleton, the game state or the time
 * scale and set it back in a finally block, because these outlive the test.
 */
namespace Tests
{
    // Inside the namespace, so Xunit's Assert wins over the game's global Assert.
    using System.Collections.Generic;
    using System.Reflection;
    using UnityEngine;
    using Xunit;

    // These tests move the engine's clock and time scale, which every test shares.
    [Collection("Engine clock")]
    public class LevelTests
    {
        // A scenario step that takes a given number of updates to finish.
        private class StepAction : ScenrioAction
        {
            /// <summary>
            /// Number of Update calls after StartAction before the step reports finished. With 0,
            /// the step finishes inside StartAction itself.
            /// </summary>
            public int m_updatesToFinish;
            /// <summary>
            /// Counts StartAction calls, so a test can see a step start again after ReInit.
            /// </summary>
            public int m_started;
            /// <summary>
            /// Counts Update calls. StartAction does not reset it, so a step that is started again
            /// keeps counting from its earlier total.
            /// </summary>
            public int m_updates;
            public List<string> m_log;
            public string m_id;

            public override void StartAction()
            {
                ++m_started;
                m_log.Add("start " + m_id);
                // A step that needs no updates is done as soon as it starts. That lets an incident
                // move to the next action within the same Tick.
                m_finished = m_updatesToFinish == 0;
            }

            public override void Update()
            {
                ++m_updates;
                // Finished once the count reaches the target. For example, with m_updatesToFinish
                // 2, the second Update sets m_finished.
                m_finished = m_updates >= m_updatesToFinish;
            }
        }

        private static StepAction Step(string id, int updates, List<string> log)
        {
            // ScriptableObject types are made with CreateInstance, not with new, as Unity
            // requires.
            StepAction step = ScriptableObject.CreateInstance<StepAction>();
            step.m_id = id;
            step.m_updatesToFinish = updates;
            step.m_log = log;
            return step;
        }

        // The scene's inspector fills an incident's conditions and actions; the test does it here.
        private static Incident MakeIncident(List<SimpleEvent> conditions, List<ScenrioAction> actions)
        {
            // m_conditions and m_actions are private, so reflection sets them. If either field is
            // renamed, GetField returns null and the SetValue call throws NullReferenceException.
            Incident incident = ScriptableObject.CreateInstance<Incident>();
            typeof(Incident).GetField("m_conditions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(incident, conditions);
            typeof(Incident).GetField("m_actions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(incident, actions);
            return incident;
        }

        /// <summary>
        /// Adding MainManager and running one frame lets its start-up run. The pause and crowd
        /// managers it then holds must be the same objects SingletonManual returns. The closing
        /// frame lets the Destroy take effect before the next test.
        /// </summary>
        [Fact]
        public void LevelStartHandsItsManagersToTheirSingletons()
        {
            GameObject level = new GameObject("MainManager");
            MainManager main = level.AddComponent<MainManager>();
            Application.RunFrame();
            PauseManager pause = main.m_pauseManager;
            CrowdManager crowd = main.m_crowdManager;

            Assert.Same(pause, SingletonManual<PauseManager>.Instance);
            Assert.Same(crowd, SingletonManual<CrowdManager>.Instance);
            Object.Destroy(level);
            Application.RunFrame();
        }

        [Fact]
        public void PauseStopsTheLevelClockAndResumeGivesItBack()
        {
            PauseManager pause = new PauseManager();
            pause.Init();
            int paused = 0;
            int resumed = 0;
            pause.EventPause += () => ++paused;
            pause.EventResume += () => ++resumed;
            // A scale other than 1 shows that resuming brings back the value in force before the
            // pause, not a fixed 1.
            Time.timeScale = 0.5f;
            try
            {
                pause.SetPause(true);
                // A second call with the same state must not raise EventPause again, so paused
                // stays 1.
                pause.SetPause(true);
                float before = Time.time;
                Application.RunFrame();
                pause.Tick();

                Assert.True(pause.IsPause());
                Assert.Equal(0.0f, Time.timeScale);
                // At scale 0 the frame adds nothing to Time.time.
                Assert.Equal(before, Time.time);
                Assert.Equal(1, paused);

                pause.SetPause(false);
                before = Time.time;
                Application.RunFrame();

                Assert.False(pause.IsPause());
                Assert.Equal(0.5f, Time.timeScale);
                Assert.True(Time.time > before);
                Assert.Equal(1, resumed);
            }
            finally
            {
                // timeScale is global to the engine, so it is reset even when an assertion fails.
                Time.timeScale = 1.0f;
            }
        }

        [Fact]
        public void LevelClosedWhilePausedLeavesTimeRunning()
        {
            PauseManager pause = new PauseManager();
            pause.Init();
            try
            {
                // DeInit runs while paused. It must set timeScale back to 1 and clear the pause
                // flag.
                pause.SetPause(true);
                pause.DeInit();

                Assert.Equal(1.0f, Time.timeScale);
                Assert.False(pause.IsPause());
            }
            finally
            {
                Time.timeScale = 1.0f;
            }
        }

        /// <summary>
        /// The slow-motion manager and the pause manager are linked only through the
        /// SingletonManual&lt;PauseManager&gt; instance, which is installed before either Init.
        /// </summary>
        [Fact]
        public void SlowMotionEasesInRealTimeAndWaitsWhilePaused()
        {
            SlowmotionManager slowmo = new SlowmotionManager();
            PauseManager pause = new PauseManager();
            SingletonManual<PauseManager>.Instance = pause;
            try
            {
                slowmo.Init();
                pause.Init();
                // Eases toward 0 over 0.2 s of real time. Three frames of 1/30 s make 0.1 s, about
                // half the way, so the scale is near 0.5. Four more frames add about 0.133 s, past
                // 0.2 s in total, and the scale reaches 0.
                slowmo.SetTimeScale(0.0f, 0.2f);
                Assert.False(slowmo.IsNormal());

                // Three frames of 1/30 s: half of the 0.2 s smoothing.
                for (int i = 0; i < 3; ++i)
                {
                    Application.RunFrame();
                    slowmo.Tick();
                }
                // A range instead of equality leaves room for frame timing and the shape of the
                // ease.
                Assert.InRange(Time.timeScale, 0.45f, 0.55f);

                // While paused the ease does not move on.
                pause.SetPause(true);
                for (int i = 0; i < 10; ++i)
                {
                    Application.RunFrame();
                    slowmo.Tick();
                }
                pause.SetPause(false);
                // Ten paused frames leave the scale where it was, because the ease counts only
                // unpaused time.
                Assert.InRange(Time.timeScale, 0.45f, 0.55f);

                for (int i = 0; i < 4; ++i)
                {
                    Application.RunFrame();
                    slowmo.Tick();
                }
                Assert.Equal(0.0f, Time.timeScale);

                // Reset ends the effect at once: the manager is normal again and timeScale is 1,
                // without a Tick.
                slowmo.Reset();
                Assert.True(slowmo.IsNormal());
                Assert.Equal(1.0f, Time.timeScale);
            }
            finally
            {
                // Frees the singleton so that later tests do not see this pause manager.
                SingletonManual<PauseManager>.FreeInstance();
                Time.timeScale = 1.0f;
            }
        }

        [Fact]
        public void IncidentRunsItsActionsInOrderOnceItsConditionsFinish()
        {
            List<string> log = new List<string>();
            OtherEvent first = ScriptableObject.CreateInstance<OtherEvent>();
            OtherEvent second = ScriptableObject.CreateInstance<OtherEvent>();
            StepAction a = Step("a", 2, log);
            StepAction b = Step("b", 0, log);
            StepAction c = Step("c", 1, log);
            Incident incident = MakeIncident(new List<SimpleEvent> { first, second }, new List<ScenrioAction> { a, b, c });
            incident.Init();

            // Only one of the two conditions is done, so no action starts.
            first.m_finished = true;
            incident.Tick();
            Assert.Empty(log);

            second.m_finished = true;
            // With both conditions done, this Tick starts action a.
            incident.Tick();
            Assert.Equal(new[] { "start a" }, log);

            // a needs two updates, so it finishes within these Ticks. b needs none, so it finishes
            // on starting, and c starts in the same Tick.
            incident.Tick();
            incident.Tick();
            Assert.Equal(new[] { "start a", "start b", "start c" }, log);
            Assert.False(incident.IsFinished());

            // c's single update finishes it, and with it the incident.
            incident.Tick();
            Assert.True(incident.IsFinished());
            Assert.Equal(1, c.m_updates);
        }

        [Fact]
        public void DisabledIncidentWaitsAndReInitRunsItAgain()
        {
            List<string> log = new List<string>();
            OtherEvent condition = ScriptableObject.CreateInstance<OtherEvent>();
            StepAction a = Step("a", 0, log);
            Incident incident = MakeIncident(new List<SimpleEvent> { condition }, new List<ScenrioAction> { a });
            incident.Init();
            condition.m_finished = true;

            // A disabled incident ignores a condition that is already met; nothing starts.
            incident.m_enable = false;
            incident.Tick();
            Assert.Empty(log);

            incident.m_enable = true;
            incident.Tick();
            Assert.True(incident.IsFinished());

            // After ReInit the incident is unfinished, and the next Tick shows that the
            // condition's earlier finish no longer counts. The condition must be finished again,
            // and action a then starts a second time.
            incident.ReInit();
            Assert.False(incident.IsFinished());
            incident.Tick();
            Assert.False(incident.IsFinished());

            condition.m_finished = true;
            incident.Tick();
            Assert.True(incident.IsFinished());
            Assert.Equal(2, a.m_started);
        }

        /// <summary>
        /// With an empty condition list, the incident never triggers by itself: three Ticks start
        /// nothing. Such an incident must be finished by other code.
        /// </summary>
        [Fact]
        public void IncidentWithoutConditionsWaitsToBeFinishedFromOutside()
        {
            List<string> log = new List<string>();
            Incident victory = MakeIncident(new List<SimpleEvent>(), new List<ScenrioAction> { Step("a", 0, log) });
            victory.Init();

            for (int i = 0; i < 3; ++i)
            {
                victory.Tick();
            }

            Assert.False(victory.IsFinished());
            Assert.Empty(log);
        }

        /// <summary>
        /// The collector appends an index to a registered incident's name, so "Door" becomes
        /// "Door_1". The second Tick after the incident has finished does not start its action
        /// again. GetActions finds the StepAction through the collector's incidents.
        /// </summary>
        [Fact]
        public void IncidentCollectorTicksOnlyUnfinishedIncidents()
        {
            List<string> log = new List<string>();
            OtherEvent condition = ScriptableObject.CreateInstance<OtherEvent>();
            StepAction a = Step("a", 0, log);
            Incident incident = MakeIncident(new List<SimpleEvent> { condition }, new List<ScenrioAction> { a });
            incident.m_name = "Door";
            GameObject holder = new GameObject("IncidentCollector");
            IncidentCollector collector = holder.AddComponent<IncidentCollector>();
            collector.RegisterIncident(incident);
            collector.Init();

            condition.m_finished = true;
            collector.Tick();
            collector.Tick();

            Assert.Equal("Door_1", incident.m_name);
            Assert.True(incident.IsFinished());
            Assert.Equal(1, a.m_started);
            Assert.Single(collector.GetActions<StepAction>());
            Object.Destroy(holder);
        }

        [Fact]
        public void EnableIncidentActionWithoutAReferenceEnablesTheFirstIncidentOfTheScene()
        {
            // The scene's collector holds a disabled incident; an action naming none takes index 0.
            bool hadRoot = GameObject.Find("SceneEditor") != null;
            IncidentCollector collector = SceneEditorUtils.GetCollector<IncidentCollector>();
            Incident door = MakeIncident(new List<SimpleEvent>(), new List<ScenrioAction>());
            door.m_enable = false;
            // Inserted at the front, because an action with no target takes index 0 of this
            // collector's list.
            collector.m_incidents.Insert(0, door);
            EnableIncidentAction enable = ScriptableObject.CreateInstance<EnableIncidentAction>();
            // m_enable is private. Setting it true makes the action enable its target.
            typeof(EnableIncidentAction).GetField("m_enable", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(enable, true);
            OtherEvent condition = ScriptableObject.CreateInstance<OtherEvent>();
            Incident trigger = MakeIncident(new List<SimpleEvent> { condition }, new List<ScenrioAction> { enable });
            try
            {
                trigger.Init();
                condition.m_finished = true;
                trigger.Tick();

                Assert.True(trigger.IsFinished());
                Assert.True(door.m_enable);
            }
            finally
            {
                collector.m_incidents.Remove(door);
                if (!hadRoot)
                {
                    Object.Destroy(SceneEditorUtils.RootObject);
                    Application.RunFrame();
                }
            }
        }

        [Fact]
        public void RealtimeMatchLeavesGameBeginOpenUntilPlay()
        {
            // A realtime match: the level's scenario starts while the other players still load.
            GameManager game = SingletonGameObject<GameManager>.Instance;
            // MultiplayerTests.sm_gameState is the FieldInfo for GameManager's state. The old
            // value is kept so the finally block can restore it.
            FieldInfo state = MultiplayerTests.sm_gameState;
            object oldState = state.GetValue(game);
            state.SetValue(game, GameManager.State.MPRealTimeMode);
            GameObject holder = new GameObject("EventCollector");
            try
            {
                EventCollector events = holder.AddComponent<EventCollector>();
                events.Init();
                OtherEvent gameBegin = events.GetEvents<OtherEvent>().Find(e => e.m_name == "GameBegin");
                // In a realtime match, Init leaves GameBegin unfinished; only Play finishes it.
                Assert.False(gameBegin.IsFinished());

                events.Play();
                Assert.True(gameBegin.IsFinished());
            }
            finally
            {
                state.SetValue(game, oldState);
                Object.Destroy(holder);
            }
        }

        [Fact]
        public void ReinitActionWithIndexZeroReArmsTheFirstIncident()
        {
            List<string> log = new List<string>();
            OtherEvent opened = ScriptableObject.CreateInstance<OtherEvent>();
            Incident door = MakeIncident(new List<SimpleEvent> { opened }, new List<ScenrioAction> { Step("door", 0, log) });
            OtherEvent reset = ScriptableObject.CreateInstance<OtherEvent>();
            // Its index is left at its default, so it targets the first incident registered with
            // the collector, which is door.
            ReinitIncidentAction reinit = ScriptableObject.CreateInstance<ReinitIncidentAction>();
            Incident again = MakeIncident(new List<SimpleEvent> { reset }, new List<ScenrioAction> { reinit });
            bool hadRoot = GameObject.Find("SceneEditor") != null;
            GameObject holder = new GameObject("IncidentCollector");
            // Parented under the SceneEditor root. The last line destroys that root only if it did
            // not exist before this test; otherwise it destroys just the holder.
            holder.transform.parent = SceneEditorUtils.RootObject.transform;
            IncidentCollector collector = holder.AddComponent<IncidentCollector>();
            collector.RegisterIncident(door);
            collector.RegisterIncident(again);
            collector.Init();

            opened.m_finished = true;
            collector.Tick();
            Assert.True(door.IsFinished());

            reset.m_finished = true;
            collector.Tick();
            // The second incident's action re-armed door, so door is no longer finished.
            Assert.False(door.IsFinished());

            opened.m_finished = true;
            collector.Tick();
            // door runs its action again once opened is set a second time, so the log holds two
            // starts.
            Assert.Equal(new[] { "start door", "start door" }, log);
            Object.Destroy(hadRoot ? holder : SceneEditorUtils.RootObject);
        }

        // A fighter with no body, brain or stamina: enough of a character to take hits.
        private class Dummy : Character
        {
            /// <summary>
            /// Each override returns one of these fields, so a test attaches only the parts it
            /// needs; stamina is always null. m_legs is set only for the sword's attacker, which
            /// needs a locomotion for the weapon's task.
            /// </summary>
            public CharacterLocomotion m_legs;
            /// <summary>
            /// Set only through Armoured, for the targets of the sword.
            /// </summary>
            public CharacterStateController m_mind;

            protected override CharacterLocomotion GetLocomotionInside()
            {
                return m_legs;
            }

            protected override StaminaController GetStaminaInside()
            {
                return null;
            }

            protected override CharacterStateController GetStateControllerInside()
            {
                return m_mind;
            }
        }

        // Legs without moves and a mind that never blocks.
        private class Legs : CharacterLocomotion
        {
            /// <summary>
            /// Empty, so this locomotion has no mode controllers to build.
            /// </summary>
            protected override void CreateModeControllers()
            {
            }

            protected override Character GetCharacterInside()
            {
                return null;
            }
        }

        private class Mind : CharacterStateController
        {
            protected override Character GetCharacterInside()
            {
                return null;
            }
        }

        // A sword whose swing has reached its hit window: Tick would call OnCharacterHit for a
        // target in the sector; the test strikes directly.
        private class Blade : Weapon
        {
            public Blade() : base(Weapon.Type.Sword)
            {
            }

            // The prefab would give the blade its collider and its hit sound.
            public void Arm()
            {
                // The blade's own transform serves as its only collider.
                m_colliders = new Transform[] { transform };
                m_sounds.m_hitBody = new MultiSound();
                m_sounds.m_hitBody.m_audioSource = gameObject.AddComponent<AudioSource>();
                // m_clipPath is private, so the clip list is set by reflection before Init, as a
                // prefab would have it.
                typeof(MultiSound).GetField("m_clipPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m_sounds.m_hitBody, new List<string> { "Sounds/hit" });
                m_sounds.m_hitBody.Init();
            }

            public void Strike(Character target)
            {
                OnCharacterHit(target);
            }
        }

        // Character.Init would also bind the mesh and the level; only the health controller is bound here.
        private static Dummy MakeDummy(float maxHealth)
        {
            // The HealthController is stored in Character's private m_healthController, so
            // GetHealth on the dummy returns it. Current health is set equal to the maximum, so
            // the dummy starts at full health.
            GameObject go = new GameObject("dummy");
            HealthController health = go.AddComponent<HealthController>();
            Dummy dummy = go.AddComponent<Dummy>();
            typeof(Character).GetField("m_healthController", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dummy, health);
            health.Init(dummy, false);
            health.SetMaxHealth(maxHealth);
            health.SetCurrentHealth(maxHealth);
            return dummy;
        }

        // A trap whose blades take the head off a fighter they kill.
        private class Blades : Trap
        {
            public Blades() : base(Trap.Type.Vortex)
            {
            }

            /// <summary>
            /// Passes Head as the part to cut off. The trap test shows that the part is recorded
            /// only when the hit kills.
            /// </summary>
            public void Cut(Character target, float damage)
            {
                DoDamage(target, damage, PunchType.PunchNormal, -1f, CharacterPart.Head);
            }
        }

        /// <summary>
        /// A valid, normal hit that names no attacker and carries the given damage.
        /// </summary>
        private static Punchable.PunchInfo Hit(float damage)
        {
            Punchable.PunchInfo hit = new Punchable.PunchInfo();
            hit.m_valid = true;
            hit.m_type = PunchType.PunchNormal;
            hit.m_damageDone = damage;
            return hit;
        }

        /// <summary>
        /// 100 − 30 leaves 70. The 500 hit drops health to 0, not below, and kills. The later 10
        /// hit on a dead dummy raises neither a death nor a hit event, so deaths stays 1 and hits
        /// stays 2.
        /// </summary>
        [Fact]
        public void CharacterLosesHealthByEachHitAndDiesOnceAtZero()
        {
            Dummy dummy = MakeDummy(100.0f);
            int deaths = 0;
            int hits = 0;
            dummy.EventCharacterDead += (c, info) => ++deaths;
            dummy.EventCharacterHitted += (c, enemy, info) => ++hits;

            // Applied here, as a single-player level does (no host to relay the hit to).
            dummy.TakeHit(Hit(30.0f), true);

            Assert.Equal(70.0f, dummy.GetHealth().GetCurrentHealth());
            Assert.False(dummy.GetHealth().IsDead());
            Assert.Equal(0, deaths);

            dummy.TakeHit(Hit(500.0f), true);
            dummy.TakeHit(Hit(10.0f), true);

            Assert.Equal(0.0f, dummy.GetHealth().GetCurrentHealth());
            Assert.True(dummy.GetHealth().IsDead());
            Assert.Equal(1, deaths);
            Assert.Equal(2, hits);
            Object.Destroy(dummy.gameObject);
        }

        [Fact]
        public void TrapKeepsTheSeveredPartOnlyOnTheHitThatKills()
        {
            // Saved so the finally block can put it back after the trap has run.
            TrapManager traps = SingletonManual<TrapManager>.TryInstance;
            Dummy dummy = MakeDummy(100.0f);
            Blades blades = new GameObject("blades").AddComponent<Blades>();
            try
            {
                blades.Cut(dummy, 30.0f);
                // The 30 damage leaves the dummy alive at 70, so no part is recorded.
                Assert.Equal(CharacterPart.None, dummy.GetReceivePunch().m_partCutoff);

                blades.Cut(dummy, 500.0f);
                Assert.True(dummy.GetHealth().IsDead());
                Assert.Equal(CharacterPart.Head, dummy.GetReceivePunch().m_partCutoff);
            }
            finally
            {
                SingletonManual<TrapManager>.Instance = traps;
                Object.Destroy(blades.gameObject);
                Object.Destroy(dummy.gameObject);
            }
        }

        /// <summary>
        /// A hit with a stunning time and no attacker still raises the stun event once. At 500
        /// damage against 100 health, it also raises the death event once.
        /// </summary>
        [Fact]
        public void StunningHitWithoutAttackerStillStunsAndKills()
        {
            Dummy dummy = MakeDummy(100.0f);
            int deaths = 0;
            int stuns = 0;
            dummy.EventCharacterDead += (c, info) => ++deaths;
            dummy.EventCharacterStuned += (c, enemy, info) => ++stuns;

            // No attacker is named in the hit, as with a hit from the arena itself.
            Punchable.PunchInfo hit = Hit(500.0f);
            hit.m_stunningTime = 1.0f;
            dummy.TakeHit(hit, true);

            Assert.Equal(1, stuns);
            Assert.Equal(1, deaths);
            Object.Destroy(dummy.gameObject);
        }

        [Fact]
        public void FighterTypeWithoutComboDataGetsNoAttacksInsteadOfAnError()
        {
            // No combo data ships with the tests, as when a type's binary asset is missing; a fresh
            // manager loads it, and the one before (if any) comes back after.
            FieldInfo manager = typeof(Singleton<CharacterLocomotionManager>).BaseType.GetField("sm_instance", BindingFlags.NonPublic | BindingFlags.Static);
            // sm_instance lives on the base class of Singleton<CharacterLocomotionManager>, hence
            // BaseType. Clearing it makes Instance build a fresh manager, which has no combo data
            // to load here.
            object before = manager.GetValue(null);
            manager.SetValue(null, null);
            try
            {
                CharacterComboControllerDesc combos = Singleton<CharacterLocomotionManager>.Instance.GetComboControllerDesc(Character.Type.AI_Boss_Druid);

                // The expected result is a desc with null modes and an empty attack list, not an
                // exception.
                Assert.Null(combos.GetModes());
                Assert.Empty(combos.GetAttackTasks());
            }
            finally
            {
                manager.SetValue(null, before);
            }
        }

        // The clips a prefab's Animation component holds, in its order.
        private static void AddClips(GameObject go, params string[] names)
        {
            // Each clip is 0.1 s long, three frames at 1/30 s, and is stored under its own name,
            // so the statue's and button's animations end within a few frames.
            Animation animation = go.AddComponent<Animation>();
            foreach (string name in names)
            {
                AnimationClip clip = new AnimationClip();
                clip.name = name;
                clip.length = 0.1f;
                animation.AddClip(clip, name);
            }
        }

        /// <summary>
        /// Even with no cooldown, the button cannot be pressed while its statue is down. Pressing
        /// it lowers the statue, MoveUp raises the statue again, and the button becomes pressable
        /// once the statue is back up.
        /// </summary>
        [Fact]
        public void CutterButtonWithoutCooldownCanBePressedAgainOnceItsStatueIsBackUp()
        {
            // A statue moved only by buttons (it starts up), with the capsule it hides when down.
            GameObject statueObject = new GameObject("statue");
            AddClips(statueObject, "up", "down");
            new GameObject("capsule").AddComponent<CapsuleCollider>().transform.parent = statueObject.transform;
            Cutter statue = statueObject.AddComponent<Cutter>();
            statue.PostInit();
            // The button that lowers it, set to no cooldown.
            GameObject buttonObject = new GameObject("button");
            AddClips(buttonObject, "start", "pressed", "release");
            CutterButton button = buttonObject.AddComponent<CutterButton>();
            button.SetAudio(buttonObject.AddComponent<AudioSource>());
            button.SetCutters(new Dictionary<Cutter, bool> { { statue, false } });
            button.Cooldown = 0.0f;
            button.Init();
            try
            {
                // Pressed with no presser; the button locks at once.
                button.SetActive(null);
                Assert.False(button.IsCanBePressed);
                // The 50-frame bound keeps a stuck animation from hanging the test, and the
                // asserts below catch that case.
                for (int i = 0; i < 50 && statue.GetState() != Cutter.StatueStates.StatueDown; ++i)
                {
                    Application.RunFrame();
                    statue.Tick();
                    button.Tick();
                }

                // Another button raises it; this one may lower it again.
                statue.MoveUp();
                for (int i = 0; i < 50 && !button.IsCanBePressed; ++i)
                {
                    Application.RunFrame();
                    statue.Tick();
                    button.Tick();
                }

                Assert.Equal(Cutter.StatueStates.StatueUp, statue.GetState());
                Assert.True(button.IsCanBePressed);
            }
            finally
            {
                button.DeInit();
                Object.Destroy(buttonObject);
                Object.Destroy(statueObject);
            }
        }

        /// <summary>
        /// The dummy is at 50 of 200 health. Garlic adds 0.3 × 200 = 60, giving 110, and
        /// unregisters the potion. Salvia brings health up to the full 200 and stops there. Each
        /// pickup adds one to its statistic in the session.
        /// </summary>
        [Fact]
        public void PickedUpPotionHealsThenLeavesTheArena()
        {
            Dummy dummy = MakeDummy(200.0f);
            dummy.GetHealth().SetCurrentHealth(50.0f);
            PotionManager potions = new PotionManager();
            Potion garlic = new GameObject("garlic").AddComponent<Potion>();
            Potion salvia = new GameObject("salvia").AddComponent<Potion>();
            garlic.Init(Potion.PotionType.GarlicPotion);
            salvia.Init(Potion.PotionType.SalviaPotions);

            // A single-player match, whose session counts the potions drunk.
            GameManager game = SingletonGameObject<GameManager>.Instance;
            GameSession session = new GameSession();
            // m_currentSession is private, so the session is installed by reflection. The finally
            // block sets it back to null and restores the earlier state.
            FieldInfo current = typeof(GameManager).GetField("m_currentSession", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo state = MultiplayerTests.sm_gameState;
            object oldState = state.GetValue(game);
            current.SetValue(game, session);
            state.SetValue(game, GameManager.State.SingleMode);
            try
            {
                // Garlic gives back 0.3 of max health, salvia all of it (up to the max).
                potions.PickUp(dummy, garlic);
                Assert.Equal(110.0f, dummy.GetHealth().GetCurrentHealth());
                Assert.False(garlic.IsRegistered());

                potions.PickUp(dummy, salvia);
                Assert.Equal(200.0f, dummy.GetHealth().GetCurrentHealth());
                Assert.Equal(1, session.GetStatistics()[StInventory.Key.st_potion_water]);
                Assert.Equal(1, session.GetStatistics()[StInventory.Key.st_potion_health]);
            }
            finally
            {
                current.SetValue(game, null);
                state.SetValue(game, oldState);
                Object.Destroy(dummy.gameObject);
            }
        }

        /// <summary>
        /// OverIncreaseHealth adds 30 above the maximum as extra health. The drain is a tenth of
        /// the maximum, 10 per second. 35 frames of 1/30 s make about 1.17 s, yet exactly 10 is
        /// gone, so the drain comes in whole one-second steps. Current health stays at 100.
        /// </summary>
        [Fact]
        public void ExtraHealthDrainsByATenthOfMaxHealthEachSecond()
        {
            Dummy dummy = MakeDummy(100.0f);
            // Applied as the realtime client's command handler does (mpForce).
            dummy.GetHealth().OverIncreaseHealth(30.0f, true);
            Assert.Equal(30.0f, dummy.GetHealth().GetExtraHealth());

            // A little over one second of frames, as the character ticks its health each update.
            for (int i = 0; i < 35; ++i)
            {
                Application.RunFrame();
                dummy.GetHealth().Tick();
            }

            Assert.Equal(20.0f, dummy.GetHealth().GetExtraHealth());
            Assert.Equal(100.0f, dummy.GetHealth().GetCurrentHealth());
            Object.Destroy(dummy.gameObject);
        }

        /// <summary>
        /// The knight loses 120 − 60 = 60 and ends at 140. The tank's defence leaves less than the
        /// 50 minimum, so it loses exactly 50 and ends at 150.
        /// </summary>
        [Fact]
        public void SwordHitTakesHealthByItsPowerLessArmourAndHelmetButNeverBelowTheMinimum()
        {
            Dummy attacker = MakeDummy(100.0f);
            attacker.m_legs = attacker.gameObject.AddComponent<Legs>();
            attacker.SetAttackPoints(20.0f);
            attacker.SetSendPunchType(PunchType.FightFinal);
            Blade blade = attacker.gameObject.AddComponent<Blade>();
            blade.Attach(attacker);
            blade.Arm();
            blade.SetPower(100.0f);
            blade.SetMinimalDamage(50.0f);
            // The swing OnStartAttack would begin, at full strength.
            CharacterTaskDesc desc = new CharacterTaskDesc();
            desc.SetID(1);
            // m_curTask and m_attackAmplifier are private. The task is built on the attacker's
            // Legs, which is why m_legs is set above.
            typeof(Weapon).GetField("m_curTask", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(blade, new CharacterTask(attacker.m_legs, desc));
            typeof(Weapon).GetField("m_attackAmplifier", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(blade, 1.0f);
            Dummy knight = Armoured(30.0f, 10.0f);
            Dummy tank = Armoured(30.0f, 60.0f);

            // Power 100 with 20 attack points is 120; armour 30 and helmet 10 with 50 defence points are 60.
            blade.Strike(knight);
            // Armour above the power leaves the minimal damage.
            blade.Strike(tank);

            Assert.Equal(140.0f, knight.GetHealth().GetCurrentHealth());
            Assert.Equal(150.0f, tank.GetHealth().GetCurrentHealth());
            Object.Destroy(attacker.gameObject);
            Object.Destroy(knight.gameObject);
            Object.Destroy(tank.gameObject);
        }

        /// <summary>
        /// Targets start at 200 health, which leaves room to read the damage of a single hit. The
        /// Mind gives them a state controller, and they get 50 defence points on top of the armour
        /// and helmet passed in.
        /// </summary>
        private static Dummy Armoured(float armour, float helmet)
        {
            Dummy target = MakeDummy(200.0f);
            target.m_mind = target.gameObject.AddComponent<Mind>();
            target.SetArmorDefence(armour);
            target.SetHelmetDefence(helmet);
            target.SetDefencePoints(50.0f);
            return target;
        }

        // The owner's stock of boosters, by shop id.
        private class Stock : IBoosterCountController
        {
            public Dictionary<int, int> m_counts = new Dictionary<int, int>();

            /// <summary>
            /// An id that was never stored counts as 0, and IncCount and DecCount build on that.
            /// For example, the first IncCount of a new id stores 1.
            /// </summary>
            public int GetCount(int shopId)
            {
                int count;
                return m_counts.TryGetValue(shopId, out count) ? count : 0;
            }

            public void IncCount(int shopId)
            {
                m_counts[shopId] = GetCount(shopId) + 1;
            }

            public void DecCount(int shopId)
            {
                m_counts[shopId] = GetCount(shopId) - 1;
            }

            public int[] GetBootersIDs()
            {
                // Copies the keys into a new list, so later count changes do not alter the
                // returned array.
                return new List<int>(m_counts.Keys).ToArray();
            }
        }

        /// <summary>
        /// The owner has two boosters under shop id 7. Activation spends one (2 → 1) and makes the
        /// owner hit immune, and a second TryActivate while active fails. Complete(true) ends the
        /// run, lifts immunity and starts the cooldown, during which activation fails. Ready(true)
        /// ends the cooldown, and the next activation spends the last booster (1 → 0). DeInit then
        /// lifts the immunity of that active run.
        /// </summary>
        [Fact]
        public void InvincibleBoosterGuardsItsOwnerUntilItCompletesThenCoolsDown()
        {
            GameObject go = new GameObject("owner");
            CharacterHuman owner = go.AddComponent<CharacterHuman>();
            Stock stock = new Stock();
            stock.m_counts[7] = 2;
            InvincibleBooster booster = ScriptableObject.CreateInstance<InvincibleBooster>();
            booster.Init(owner, null, stock, 7, 0);

            Assert.True(booster.TryActivate());
            Assert.True(booster.IsActive);
            Assert.True(owner.BoosterHitImmune);
            Assert.Equal(1, stock.GetCount(7));
            Assert.False(booster.TryActivate());

            // Within its duration (10 s by default) it keeps running.
            Application.RunFrame();
            booster.Tick();
            Assert.True(booster.IsActive);
            // After one frame, the run is still within its duration and its time has advanced.
            Assert.True(booster.CurTime > 0.0f);

            // Completed and readied as the host does (mpForce), without asking for a match.
            booster.Complete(true);

            Assert.False(booster.IsActive);
            Assert.False(owner.BoosterHitImmune);
            Assert.True(booster.IsCooldown);
            Assert.False(booster.TryActivate());

            booster.Ready(true);

            Assert.False(booster.IsCooldown);
            Assert.True(booster.TryActivate());
            Assert.Equal(0, stock.GetCount(7));
            booster.DeInit();
            Assert.False(owner.BoosterHitImmune);
            Object.Destroy(go);
        }

        /// <summary>
        /// An enemy cutter is registered with a fresh CutterManager and never broken. It keeps the
        /// star from being given at game end, even though no enemy was killed. The earlier manager
        /// is put back, and a frame is run so the statue's Destroy takes effect.
        /// </summary>
        [Fact]
        public void CutterStarIsNotGivenAtTheGameEndWhileAnEnemyCutterStands()
        {
            CutterManager cutters = SingletonManual<CutterManager>.TryInstance;
            SingletonManual<CutterManager>.Instance = new CutterManager();
            GameObject statue = new GameObject("cutter");
            Cutter cutter = statue.AddComponent<Cutter>();
            cutter.SetFriendlyType(Cutter.FriendlyType.Enemy);
            SingletonManual<CutterManager>.Instance.GetCutters().Add(cutter);
            KillCuttresBeforeKillNEnemyCondition star = ScriptableObject.CreateInstance<KillCuttresBeforeKillNEnemyCondition>();
            try
            {
                // No enemy was killed, but the enemy's cutter was never broken.
                star.OnGameEnded(new GameEndOptions(GameEndOptions.EndType.Defeat));

                Assert.False(star.Check());
            }
            finally
            {
                SingletonManual<CutterManager>.Instance = cutters;
                Object.Destroy(statue);
                Application.RunFrame();
            }
        }
    }
}
