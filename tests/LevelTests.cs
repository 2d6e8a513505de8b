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
            public int m_updatesToFinish;
            public int m_started;
            public int m_updates;
            public List<string> m_log;
            public string m_id;

            public override void StartAction()
            {
                ++m_started;
                m_log.Add("start " + m_id);
                m_finished = m_updatesToFinish == 0;
            }

            public override void Update()
            {
                ++m_updates;
                m_finished = m_updates >= m_updatesToFinish;
            }
        }

        private static StepAction Step(string id, int updates, List<string> log)
        {
            StepAction step = ScriptableObject.CreateInstance<StepAction>();
            step.m_id = id;
            step.m_updatesToFinish = updates;
            step.m_log = log;
            return step;
        }

        // The scene's inspector fills an incident's conditions and actions; the test does it here.
        private static Incident MakeIncident(List<SimpleEvent> conditions, List<ScenrioAction> actions)
        {
            Incident incident = ScriptableObject.CreateInstance<Incident>();
            typeof(Incident).GetField("m_conditions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(incident, conditions);
            typeof(Incident).GetField("m_actions", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(incident, actions);
            return incident;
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
            Time.timeScale = 0.5f;
            try
            {
                pause.SetPause(true);
                pause.SetPause(true);
                float before = Time.time;
                Application.RunFrame();
                pause.Tick();

                Assert.True(pause.IsPause());
                Assert.Equal(0.0f, Time.timeScale);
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
                slowmo.SetTimeScale(0.0f, 0.2f);
                Assert.False(slowmo.IsNormal());

                // Three frames of 1/30 s: half of the 0.2 s smoothing.
                for (int i = 0; i < 3; ++i)
                {
                    Application.RunFrame();
                    slowmo.Tick();
                }
                Assert.InRange(Time.timeScale, 0.45f, 0.55f);

                // While paused the ease does not move on.
                pause.SetPause(true);
                for (int i = 0; i < 10; ++i)
                {
                    Application.RunFrame();
                    slowmo.Tick();
                }
                pause.SetPause(false);
                Assert.InRange(Time.timeScale, 0.45f, 0.55f);

                for (int i = 0; i < 4; ++i)
                {
                    Application.RunFrame();
                    slowmo.Tick();
                }
                Assert.Equal(0.0f, Time.timeScale);

                slowmo.Reset();
                Assert.True(slowmo.IsNormal());
                Assert.Equal(1.0f, Time.timeScale);
            }
            finally
            {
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

            first.m_finished = true;
            incident.Tick();
            Assert.Empty(log);

            second.m_finished = true;
            incident.Tick();
            Assert.Equal(new[] { "start a" }, log);

            incident.Tick();
            incident.Tick();
            Assert.Equal(new[] { "start a", "start b", "start c" }, log);
            Assert.False(incident.IsFinished());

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

            incident.m_enable = false;
            incident.Tick();
            Assert.Empty(log);

            incident.m_enable = true;
            incident.Tick();
            Assert.True(incident.IsFinished());

            incident.ReInit();
            Assert.False(incident.IsFinished());
            incident.Tick();
            Assert.False(incident.IsFinished());

            condition.m_finished = true;
            incident.Tick();
            Assert.True(incident.IsFinished());
            Assert.Equal(2, a.m_started);
        }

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
    }
}
