// Stand-in for Unity's UnityEngine.EventSystems (UIBehaviour, EventSystem); the engine is not available here.
// No input module: a host "touches" a control by selecting it and invoking its event, e.g.
// EventSystem.current.SetSelectedGameObject(button.gameObject); button.onClick.Invoke();
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (current == this) current = null; }
    }
}
