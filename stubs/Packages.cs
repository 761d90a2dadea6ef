// Stand-ins for the Unity packages that src/ uses: UnityEngine.UI, UnityEngine.Events, SceneManagement, TMPro, Cinemachine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() => listeners.ToList().ForEach(call => call());
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public UnityEvent onClick = new();
        internal override Component Copy() => new Button();
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Scene 0's builder, registered by the start.
        internal static System.Action build;

        /// <summary>
        /// Completes within the call, while Unity's LoadScene finishes loading in the next frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            GameObject.all.ToList().ForEach(Object.Destroy);
            build();
            Object.SendAll(GameObject.all.ToList(), "Awake");
        }
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
    }
}

namespace Cinemachine
{
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : Component
    {
        public LensSettings m_Lens;
        public int Priority = 10;
    }
}
