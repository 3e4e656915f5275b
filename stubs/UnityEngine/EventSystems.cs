// Part of the stand-in of the Unity engine: the pointer events of the UI. The host's `tap` and
// `rightclick` commands send them to the components of the object under the pointer.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
        }

        public InputButton button { get; set; }
    }
}
