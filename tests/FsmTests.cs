/*
 * Drives the game's state machines directly with Tick to check how rules pick transitions: a
 * distance rule against a moving target, timers, random choices, priorities, rules that wait for
 * their state to finish, and sub-machines that hand control back. Small subclasses expose
 * protected states or the protected start call, and Wait builds timed wait states. Each test
 * starts its machine with OnStateStarted before the first Tick, then checks the active state with
 * GetActive after each step.
 */
namespace Tests
{
    // Inside the namespace, so Xunit's Assert wins over the game's global Assert.
    using UnityEngine;
    using Xunit;

    public class FsmTests
    {
        // The game's distance rule with a range of 2, as a prefab would set it.
        private class InRangeRule : FSMDistanceRule
        {
            public InRangeRule(string name) : base(name)
            {
            }

            /// <summary>
            /// The fighter test's enemy distances of 10, 1 and 5 fall outside, inside and outside
            /// this value of 2.
            /// </summary>
            protected override float GetDistance()
            {
                return 2.0f;
            }
        }

        // The base combat graph as a holder builds it, with its states in reach.
        private class Combat : AIFSMCombatBase
        {
            public Combat() : base("combat")
            {
            }

            /// <summary>
            /// Exposes the protected initial state so a test can check that the graph came back to
            /// it.
            /// </summary>
            public FSMState InitState
            {
                get { return m_init; }
            }

            /// <summary>
            /// Exposes the protected take-weapon state so a test can force the machine into it.
            /// </summary>
            public FSMState TakeWeaponState
            {
                get { return m_takeWeaponState; }
            }
        }

        // The crowd machine, started as the crowd manager starts it.
        private class Crowd : FSMCrowd
        {
            /// <summary>
            /// Init is protected; Start calls it and hands back its success flag.
            /// </summary>
            public bool Start()
            {
                return Init();
            }
        }

        /// <summary>
        /// SetTime sets how long the state runs before it counts as finished; the tests use 0 to
        /// finish at once, negative values for the transit states, and long times to hold a state.
        /// </summary>
        private static FSMWaitState Wait(string name, float time)
        {
            FSMWaitState state = new FSMWaitState(name);
            state.SetTime(time);
            return state;
        }

        [Fact]
        public void FighterMovesFromIdleToAttackAndBackAsTargetComesAndGoes()
        {
            PointPositionProvider self = new PointPositionProvider();
            self.SetPosition(Vector3.zero);
            GameObject enemy = new GameObject("enemy");
            enemy.transform.position = new Vector3(10.0f, 0.0f, 0.0f);
            MoveTargetProvider target = new MoveTargetProvider();
            target.SetTarget(enemy);

            FSM fsm = new FSM("fighter");
            FSMWaitState idle = Wait("idle", 1.0f);
            FSMWaitState attack = Wait("attack", 1.0f);
            fsm.AddState(idle);
            fsm.AddState(attack);

            InRangeRule inRange = new InRangeRule("in_range");
            inRange.SetFrom(self);
            inRange.SetTo(target);
            // The test relies on -100 beating the true rule on the same state: with the enemy at
            // 1, idle goes to attack instead of staying.
            inRange.SetPriority(-100);
            // The invert rule wraps the same in-range rule object, so it reads the same two
            // positions and passes when that rule fails.
            FSMInvertRule outOfRange = new FSMInvertRule(inRange);
            outOfRange.SetPriority(-100);
            FSMTrueRule stay = new FSMTrueRule("true");

            fsm.AddRuleToState(idle, attack, inRange);
            fsm.AddRuleToState(idle, idle, stay);
            fsm.AddRuleToState(attack, idle, outOfRange);
            fsm.AddRuleToState(attack, attack, stay);
            // Starts the machine; every test here calls it once before its first Tick.
            fsm.OnStateStarted();

            // The enemy is 10 away, beyond the range of 2, so only the true rule passes and idle
            // stays active.
            fsm.Tick(0.1f);
            Assert.Same(idle, fsm.GetActive());

            enemy.transform.position = new Vector3(1.0f, 0.0f, 0.0f);
            fsm.Tick(0.1f);
            // At a distance of 1 both idle rules pass and the lower-priority in-range rule takes
            // the machine to attack.
            Assert.Same(attack, fsm.GetActive());

            // Still in range after the attack's time: the true rule restarts the attack.
            fsm.Tick(1.0f);
            Assert.Same(attack, fsm.GetActive());
            // The attack was left and entered again, so its active time restarted at 0 instead of
            // reading 1.0.
            Assert.Equal(0.0f, attack.GetActiveTime());

            enemy.transform.position = new Vector3(5.0f, 0.0f, 0.0f);
            // At 5 the enemy is out of range: the invert rule passes and wins over the true rule
            // by its lower priority.
            fsm.Tick(0.1f);
            Assert.Same(idle, fsm.GetActive());
        }

        [Fact]
        public void EnemyGoesBackToItsCombatStartOnceItHasTakenAWeapon()
        {
            GameObject fighter = new GameObject("fighter");
            AIController brain = fighter.AddComponent<AIController>();
            Combat combat = new Combat();
            // The AI controller on the fighter object is set as the graph's callback before the
            // graph starts.
            combat.SetCallback(brain);
            combat.OnStateStarted();

            // As when the find-weapon rule has passed: the enemy picks the weapon up, then goes on.
            combat.ForceSwitchState(combat.TakeWeaponState);
            // One 1 s tick is enough for the take-weapon state to finish and hand the machine back
            // to its init state.
            combat.Tick(1.0f);

            Assert.Same(combat.InitState, combat.GetActive());
            Object.Destroy(fighter);
        }

        [Fact]
        public void TargetRulesHoldTheStateOfAFighterWithoutATarget()
        {
            // A fighter between targets: the controller has none until the distributor gives one.
            GameObject body = new GameObject("fighter");
            AIController controller = body.AddComponent<AIController>();
            FSM fsm = new FSM("fighter");
            FSMWaitState guard = Wait("guard", 1.0f);
            FSMWaitState fury = Wait("fury", 1.0f);
            // All four target rules lead from guard to fury; with the controller holding no target
            // none of them passes.
            fsm.AddRuleToState(guard, fury, new FSMTargetFightRule("target_in_fight_rule"));
            fsm.AddRuleToState(guard, fury, new FSMTargetFallDownRule("fury_rule"));
            fsm.AddRuleToState(guard, fury, new FSMFindTargetCutterButtonRule("find_target_cutter_button_rule"));
            fsm.AddRuleToState(guard, fury, new FSMChangeCutterTargetRule("change_target_rule"));
            fsm.SetCallback(controller);
            fsm.OnStateStarted();

            fsm.Tick(0.1f);
            Assert.Same(guard, fsm.GetActive());
            Object.Destroy(body);
            // The frame after Destroy lets the engine remove the fighter before the next test.
            Application.RunFrame();
        }

        [Fact]
        public void TimerRuleFiresAfterItsTimeAndRestartsOnReentry()
        {
            FSM fsm = new FSM("timer");
            FSMWaitState guard = Wait("guard", 100.0f);
            FSMWaitState warmUp = Wait("warm_up", 0.5f);
            // guard's own 100 s keeps it from finishing by itself, so only the timer rule can move
            // it; the loop shows the timer's default time lies past 4 s and not past 5 s.
            fsm.AddRuleToState(guard, warmUp, new FSMTimerRule("warm_up_timer"));
            // warm_up's 0.5 s is over within one 1 s tick, so the true rule sends the machine back
            // to guard on the next tick.
            fsm.AddRuleToState(warmUp, guard, new FSMTrueRule("true"));
            fsm.OnStateStarted();

            for (int i = 0; i < 4; i++)
            {
                fsm.Tick(1.0f);
                Assert.Same(guard, fsm.GetActive());
            }
            fsm.Tick(1.0f);
            Assert.Same(warmUp, fsm.GetActive());

            // Back in guard the timer starts again from zero: after 4 more seconds it still waits,
            // and the fifth second fires it.
            fsm.Tick(1.0f);
            Assert.Same(guard, fsm.GetActive());
            fsm.Tick(4.0f);
            Assert.Same(guard, fsm.GetActive());
            fsm.Tick(1.0f);
            Assert.Same(warmUp, fsm.GetActive());
        }

        [Fact]
        public void RandomRuleFiresAtItsChanceOnlyOnceTheStateHasFinished()
        {
            FSM fsm = new FSM("aggression");
            // With a time of 0 the branch finishes as soon as it is entered, so its rules can fire
            // in the same tick.
            FSMWaitState branch = Wait("branch", 0.0f);
            FSMWaitState combo = Wait("combo", 1.0f);
            FSMWaitState attack = Wait("attack", 1.0f);
            FSMRandomRule comboRule = new FSMRandomRule("combo_rule");
            // -600 puts the random rule ahead of the true rule on the branch; when its draw fails,
            // the true rule takes the machine to attack.
            comboRule.SetPriority(-600);
            FSMTrueRule trueRule = new FSMTrueRule("true");
            fsm.AddRuleToState(branch, combo, comboRule);
            fsm.AddRuleToState(branch, attack, trueRule);
            fsm.AddRuleToState(combo, branch, trueRule);
            fsm.AddRuleToState(attack, branch, trueRule);
            fsm.OnStateStarted();

            int combos = 0;
            for (int i = 0; i < 400; i++)
            {
                // Each tick ends the last choice, passes through the branch and draws once.
                fsm.Tick(1.0f);
                // The machine never rests on the branch, since its zero time lets one of its rules
                // fire in the tick that enters it.
                Assert.NotSame(branch, fsm.GetActive());
                if (fsm.GetActive() == combo)
                {
                    combos++;
                }
            }
            // The default chance is one half: 200 of 400, give or take eight deviations.
            Assert.InRange(combos, 120, 280);

            // Until its state has finished, the rule draws nothing.
            FSM hold = new FSM("hold");
            FSMWaitState wait = Wait("wait", 10.0f);
            hold.AddRuleToState(wait, attack, new FSMRandomRule("random"));
            hold.OnStateStarted();
            // Fifty ticks of 0.1 s add up to 5 s, half of the wait state's 10 s, so the state
            // never finishes in this loop.
            for (int i = 0; i < 50; i++)
            {
                hold.Tick(0.1f);
                Assert.Same(wait, hold.GetActive());
            }
        }

        [Fact]
        public void LowerPriorityValueWinsAndFinishRulesWaitForTheState()
        {
            FSM fsm = new FSM("boss");
            FSMWaitState fight = Wait("fight", 2.0f);
            FSMWaitState stageTwo = Wait("stage_two", 2.0f);
            FSMWaitState dead = Wait("dead", 2.0f);
            FSMSimpleRule stageRule = new FSMSimpleRule("stage_rule");
            stageRule.SetPriority(-9000);
            FSMSimpleRule deadRule = new FSMSimpleRule("dead_rule");
            // -10000 is below stage_rule's -9000, so when both rules pass the dead state wins.
            deadRule.SetPriority(-10000);
            fsm.AddRuleToState(fight, stageTwo, stageRule);
            fsm.AddRuleToState(fight, dead, deadRule);
            fsm.OnStateStarted();

            // A simple rule waits for its state to finish unless told otherwise.
            stageRule.SetResult(true);
            // After 1 s of the fight's 2 s, stage_rule already holds a true result but waits for
            // the state to finish, so fight stays.
            fsm.Tick(1.0f);
            Assert.Same(fight, fsm.GetActive());
            stageRule.SetOnFinish(false);
            deadRule.SetOnFinish(false);
            deadRule.SetResult(true);
            // With both rules freed from the finish wait and both true, the lower value sends the
            // machine to dead within 0.1 s.
            fsm.Tick(0.1f);
            Assert.Same(dead, fsm.GetActive());
        }

        [Fact]
        public void TransitStatesPassInOneTickAndAFinishedSubMachineHandsBack()
        {
            FSM combat = new FSM("combat");
            FSMWaitState init = Wait("init", -1.0f);
            FSMWaitState qte = Wait("qte", 1.0f);
            FSMWaitState end = Wait("end", -1.0f);
            FSMTrueRule trueRule = new FSMTrueRule("true");
            // init and end get a negative time; the asserts below show init passes to qte within
            // the first tick.
            combat.SetInitial(init);
            combat.AddRuleToState(init, qte, trueRule);
            combat.AddRuleToState(qte, end, trueRule);

            FSM lion = new FSM("lion");
            FSMWaitState neutral = Wait("neutral", 5.0f);
            // The combat machine is itself a state of lion, so ticking lion ticks combat inside
            // it.
            lion.SetInitial(combat);
            lion.AddRuleToState(combat, neutral, trueRule);
            lion.OnStateStarted();

            // In this half second combat has gone from init to qte, and qte's 1 s has not run out.
            lion.Tick(0.5f);
            Assert.Same(combat, lion.GetActive());
            Assert.Same(qte, combat.GetActive());

            // The end state has no way out, so the sub-machine has finished and the parent leaves it.
            lion.Tick(1.0f);
            // The next 1 s finishes qte, combat reaches end, and lion's true rule leaves combat
            // for neutral.
            Assert.Same(neutral, lion.GetActive());
            // Once left, the sub-machine reports no active state.
            Assert.Null(combat.GetActive());
        }

        [Fact]
        public void CrowdTrapKillStateKeepsItsOwnMoodAfterInit()
        {
            Crowd crowd = new Crowd();
            crowd.m_crowdObject = new GameObject("crowd");
            // The scene's inspector gives each mood its animation and clips.
            crowd.m_up.m_textureSettings = new FSMCrowdMoodState.FSMTextureSettings { m_frameFirst = 2 };
            crowd.m_up.m_audioSettings = new FSMCrowdMoodState.FSMAudioSettings[1] { new FSMCrowdMoodState.FSMAudioSettings() };
            crowd.m_up.SetTime(1.0f);
            crowd.m_trapKill.m_textureSettings = new FSMCrowdMoodState.FSMTextureSettings { m_frameFirst = 40 };
            crowd.m_trapKill.SetTime(6.0f);

            // Init returns true with the moods filled in as above.
            Assert.True(crowd.Start());

            // Init must not overwrite the trap-kill mood with the up mood's values: its 6 s and
            // frame 40 remain, not 1 s and frame 2.
            Assert.Equal(6.0f, crowd.m_trapKill.GetTime());
            Assert.Equal(40, crowd.m_trapKill.m_textureSettings.m_frameFirst);
            Object.Destroy(crowd.m_crowdObject);
        }
    }
}
