using System.Collections;
using System.Collections.Generic;
using LORROTEC.MultiplayerCommands;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world and one clock for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class EngineTests
    {
        private class Recorder : MonoBehaviour
        {
            public readonly List<string> m_calls = new List<string>();
            public bool m_resumed;

            private void Awake() { m_calls.Add("Awake"); }
            private void Start() { m_calls.Add("Start"); StartCoroutine(Wait()); }
            private void Update() { m_calls.Add("Update"); }

            private IEnumerator Wait()
            {
                yield return new WaitForSeconds(0.2f);
                m_resumed = true;
            }
        }

        [Fact]
        public void NetworkCoreExtConversionsRoundTrip()
        {
            SM_Core.Vector3f v3 = new UnityEngine.Vector3(1.5f, -2f, 3f).Convert();
            SM_Core.Vector2f v2 = new UnityEngine.Vector2(4f, 5f).Convert();
            SM_Core.Quaternion q = new UnityEngine.Quaternion(0.1f, 0.2f, 0.3f, 0.9f).Convert();

            Assert.Equal(new UnityEngine.Vector3(1.5f, -2f, 3f), v3.Convert());
            Assert.Equal(new UnityEngine.Vector2(4f, 5f), v2.Convert());
            UnityEngine.Quaternion back = q.Convert();
            Assert.Equal(new[] { 0.1f, 0.2f, 0.3f, 0.9f }, new[] { back.x, back.y, back.z, back.w });
            Assert.Equal(new Color(1.5f, -2f, 3f, 1f), v3.ConvertToColor());
        }

        [Fact]
        public void FrameLoopRunsAwakeStartUpdateAndResumesCoroutineAfterItsWait()
        {
            Recorder r = new GameObject("recorder").AddComponent<Recorder>();
            Assert.Equal(new[] { "Awake" }, r.m_calls);

            Application.RunFrame();
            Assert.Equal(new[] { "Awake", "Start", "Update" }, r.m_calls);

            // 0.2 s is six frames of 1/30 s; a few more cover rounding.
            int frames = 1;
            while (!r.m_resumed && frames < 20)
            {
                Application.RunFrame();
                frames++;
            }
            Assert.True(r.m_resumed);
            Assert.InRange(frames, 6, 8);

            Object.Destroy(r.gameObject);
            Application.RunFrame();
            Assert.True(r == null);
        }

        [Fact]
        public void ChildWorldPositionFollowsParentRotationAndPosition()
        {
            GameObject parent = new GameObject("parent");
            GameObject child = new GameObject("child");
            child.transform.parent = parent.transform;
            parent.transform.position = new UnityEngine.Vector3(1f, 0f, 0f);
            parent.transform.rotation = UnityEngine.Quaternion.Euler(0f, 90f, 0f);
            child.transform.localPosition = new UnityEngine.Vector3(0f, 0f, 1f);

            Assert.True(UnityEngine.Vector3.Distance(new UnityEngine.Vector3(2f, 0f, 0f), child.transform.position) < 1e-4f);

            child.transform.position = new UnityEngine.Vector3(1f, 0f, -1f);
            Assert.True(UnityEngine.Vector3.Distance(new UnityEngine.Vector3(1f, 0f, 0f), child.transform.localPosition) < 1e-4f);
            Assert.Same(child, GameObject.Find("parent/child"));

            GameObject copy = Object.Instantiate(parent);
            Assert.Equal("parent(Clone)", copy.name);
            Assert.True(UnityEngine.Vector3.Distance(child.transform.position, copy.transform.Find("child").position) < 1e-4f);
            Object.DestroyImmediate(copy);

            Object.DestroyImmediate(parent);
            Assert.True(child == null);
        }

        [Fact]
        public void PlayerPrefsAreSavedAndReloaded()
        {
            const string key = "EngineTests.PlayerPrefs";
            PlayerPrefs.SetString(key, "kept");
            PlayerPrefs.SetFloat(key + ".f", 2.5f);

            PlayerPrefs.Reload();

            Assert.Equal("kept", PlayerPrefs.GetString(key, null));
            Assert.Equal(2.5f, PlayerPrefs.GetFloat(key + ".f", 0f));
            PlayerPrefs.DeleteKey(key);
            PlayerPrefs.DeleteKey(key + ".f");
            Assert.False(PlayerPrefs.HasKey(key));
        }
    }
}
