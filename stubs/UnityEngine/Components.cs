// Stand-in for Unity's CanvasGroup, ParticleSystem and Animator: state only, nothing is drawn.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true, m_BlocksRaycasts = true;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp(value, 0, 1); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
    }

    public sealed class Animator : Behaviour
    {
        internal string state; // the state last asked for
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
    }
}
