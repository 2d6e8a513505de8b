namespace Tests
{
    // Inside the namespace, so Xunit's Assert wins over the game's global Assert.
    using UnityEngine;
    using Xunit;

    // The machine's own tests wait in tests/pending/FsmMachineTests.cs.pending until FSMCallback
    // and the character classes it names build.
    public class FsmTests
    {
        [Fact]
        public void MoveTargetKeepsTheLastPlaceOfADestroyedTarget()
        {
            GameObject enemy = new GameObject("enemy");
            enemy.transform.position = new Vector3(3.0f, 0.0f, 4.0f);
            MoveTargetProvider target = new MoveTargetProvider();
            target.SetTarget(enemy, true);

            Assert.True(target.IsValid());
            Assert.True(target.IsForceMode());
            Assert.True(target.IsRun());
            Assert.Equal(new Vector3(3.0f, 0.0f, 4.0f), target.GetPosition());

            Object.DestroyImmediate(enemy);

            Assert.False(target.IsValid());
            Assert.Equal(new Vector3(3.0f, 0.0f, 4.0f), target.GetPosition());

            // A plain target drops the forced walk or run.
            target.SetTarget(new GameObject("point"));
            Assert.False(target.IsForceMode());
        }
    }
}
