// Stand-in for UnityEngine.UI.Selectable with ColorBlock, SpriteState and Navigation: an interactable element
// that follows pointer presses through its selection states. DoStateTransition is where Unity draws the state;
// nothing is drawn here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool isInteractable = true;
        bool isPointerDown;

        /// <summary>
        /// Only three states: pointer hover and selection never change the state here, unlike
        /// Unity's Highlighted and Selected states.
        /// </summary>
        protected enum SelectionState
        {
            Normal,
            Pressed,
            Disabled
        }

        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }

        public bool interactable
        {
            get => isInteractable;
            set
            {
                if (isInteractable == value) return;
                isInteractable = value;
                DoStateTransition(currentSelectionState, false);
            }
        }

        public virtual bool IsInteractable() => isInteractable;

        protected SelectionState currentSelectionState =>
            !IsInteractable() ? SelectionState.Disabled : isPointerDown ? SelectionState.Pressed : SelectionState.Normal;

        protected virtual void OnEnable()
        {
            isPointerDown = false;
            DoStateTransition(currentSelectionState, true);
        }

        protected virtual void OnDisable() => isPointerDown = false;

        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
            EvaluateAndTransitionToSelectionState();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            isPointerDown = false;
            EvaluateAndTransitionToSelectionState();
        }

        void EvaluateAndTransitionToSelectionState()
        {
            if (IsActive() && IsInteractable())
                DoStateTransition(currentSelectionState, false);
        }
    }

    public struct ColorBlock
    {
        public Color disabledColor { get; set; }
        public float fadeDuration { get; set; }

        internal static ColorBlock defaultColorBlock => new ColorBlock
        {
            disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
            fadeDuration = 0.1f
        };
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public struct Navigation
    {
        public enum Mode
        {
            None,
            Automatic
        }

        public Mode mode { get; set; }
    }
}
