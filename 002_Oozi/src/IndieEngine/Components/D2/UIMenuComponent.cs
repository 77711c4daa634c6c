using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace IndieEngine.Components.D2
{
    /// <summary>
    /// A D2Component whose traversion list can be walked with the main controller's menu axis and
    /// selected by mouse hover. A new press of an element's key (accept, 113732) sends its action
    /// to ProcessAction; a new press of back (113733) sends "menu_back". Input is read only while
    /// ControlEnabled, once per real update: not on Update(TimeSpan.Zero) refreshes and not on the
    /// first update after the component was idle, so the press that opened a menu does not act in it.
    /// It starts disabled (neither updated nor drawn) until the state that shows it enables it.
    /// </summary>
    public class UIMenuComponent : D2Component
    {
        public enum TraversionAxis { Vertical, Horizontal }

        const int HorizontalAxis = 113730, VerticalAxis = 113731, BackButton = 113733;
        const float QuickScrollDelay = 0.4f, QuickScrollRepeat = 0.1f;

        protected List<D2Element> traversionList = new List<D2Element>();
        /// <summary>Index into traversionList, -1 when nothing is selected.</summary>
        protected int selectedItem = -1;
        protected TraversionAxis traversionAxis = TraversionAxis.Vertical;
        protected bool hoverSelectionEnabled = true;

        bool controlEnabled = true;
        float holdTime;
        int lastUpdateFrame = -2;
        Vector2 lastMousePosition = new Vector2(float.NaN);

        public SoundEffect SelectionSound { get; set; }
        /// <summary>Wraps from the last item to the first and back.</summary>
        public bool IsCyclic { get; set; }
        /// <summary>Holding the axis keeps stepping after a short delay.</summary>
        public bool IsQuickScrollEnabled { get; set; }
        /// <summary>While set, control stays off as long as any animation of this component plays.</summary>
        public bool EnableControlWhenAnimationsFinished { get; set; }
        /// <summary>The mouse is over the selected item (only with hover selection).</summary>
        public bool IsHoveringItem { get; private set; }

        public bool ControlEnabled
        {
            get { return controlEnabled && !(EnableControlWhenAnimationsFinished && IsPlayingAnimation); }
            set { controlEnabled = value; }
        }

        public UIMenuComponent(GameObject owner)
            : base(owner, true)
        {
            Enabled = false;
            IsCyclic = true;
            EnableControlWhenAnimationsFinished = true;
        }

        public void AddToTraversionList(D2Element element)
        {
            traversionList.Add(element);
        }

        public void RemoveFromTraversionList(D2Element element)
        {
            int index = traversionList.IndexOf(element);
            if (index < 0)
                return;
            if (index == selectedItem)
            {
                OnElementDeselected(element);
                selectedItem = -1;
            }
            else if (index < selectedItem)
                selectedItem--;
            traversionList.RemoveAt(index);
        }

        public void OnElementSelected(D2Element element, bool playSound = true)
        {
            element.OnSelected();
            if (playSound && SelectionSound != null && !SoundModule.Get.NoAudioHardware)
                SoundModule.Get.playSingleSound(SelectionSound, 1);
            if (!string.IsNullOrEmpty(element.OnSelectAction))
                ProcessAction(element.OnSelectAction);
        }

        public void OnElementDeselected(D2Element element)
        {
            element.OnDeselected();
        }

        /// <summary>Clears the selection (nothing selected until the first step or hover).</summary>
        public virtual void ResetSelectionToDefault()
        {
            if (selectedItem >= 0 && selectedItem < traversionList.Count)
                OnElementDeselected(traversionList[selectedItem]);
            selectedItem = -1;
            holdTime = 0;
        }

        /// <summary>Receives the actions of accepted and selected elements and "menu_back"; the default does nothing.</summary>
        protected virtual void ProcessAction(string action)
        {
        }

        public override void Update(TimeSpan timeSpan)
        {
            base.Update(timeSpan);
            int frame = IndieGame.Get != null ? IndieGame.Get.UpdateCounter : 0;
            bool idleBefore = frame - lastUpdateFrame > 1;
            if (timeSpan == TimeSpan.Zero)
                return;
            lastUpdateFrame = frame;
            IsHoveringItem = false;
            if (!ControlEnabled || idleBefore)
                return;
            int hovered = UpdateHover();
            Controller controller = InputModule.Get.MainController;
            if (controller != null)
                UpdateController(controller, (float)timeSpan.TotalSeconds);
            IsHoveringItem = hovered != -1 && hovered == selectedItem;
        }

        void UpdateController(Controller controller, float elapsed)
        {
            int axis = traversionAxis == TraversionAxis.Horizontal ? HorizontalAxis : VerticalAxis;
            int step = controller.GetAxisChange(axis);
            if (IsQuickScrollEnabled)
                step = QuickScroll(step, Math.Sign(controller.getFloat(axis)), elapsed);
            // The vertical axis is positive upwards, the list runs downwards.
            if (axis == VerticalAxis)
                step = -step;
            if (step != 0 && traversionList.Count > 0)
                Step(step);
            if (selectedItem >= 0 && selectedItem < traversionList.Count)
            {
                foreach (KeyValuePair<int, string> keyAction in traversionList[selectedItem].OnKeyPressedActions)
                    if (!string.IsNullOrEmpty(keyAction.Value) && controller.getBool(keyAction.Key, true))
                        ProcessAction(keyAction.Value);
            }
            if (controller.getBool(BackButton, true))
                ProcessAction("menu_back");
        }

        int QuickScroll(int step, int held, float elapsed)
        {
            if (held == 0 || step != 0)
            {
                holdTime = QuickScrollDelay;
                return step;
            }
            holdTime -= elapsed;
            if (holdTime > 0)
                return 0;
            holdTime = QuickScrollRepeat;
            return held;
        }

        void Step(int step)
        {
            int count = traversionList.Count;
            int next;
            if (selectedItem < 0 || selectedItem >= count)
                next = step > 0 || !IsCyclic ? 0 : count - 1;
            else if (IsCyclic)
                next = ((selectedItem + step) % count + count) % count;
            else
                next = MathHelper.Clamp(selectedItem + step, 0, count - 1);
            Select(next);
        }

        void Select(int index)
        {
            if (index == selectedItem)
                return;
            if (selectedItem >= 0 && selectedItem < traversionList.Count)
                OnElementDeselected(traversionList[selectedItem]);
            selectedItem = index;
            OnElementSelected(traversionList[index]);
        }

        /// <summary>
        /// Returns the visible item under the pointer (-1 if none); a moved mouse or a new click
        /// selects it.
        /// </summary>
        int UpdateHover()
        {
            if (!hoverSelectionEnabled)
                return -1;
            MouseControl mouse = InputModule.Get.MouseControl;
            Vector2 position = mouse.MousePosition;
            bool moved = position != lastMousePosition || mouse.IsNewClick();
            lastMousePosition = position;
            for (int i = traversionList.Count - 1; i >= 0; i--)
            {
                if (!traversionList[i].IsInside(position) || IsHiddenInTree(traversionList[i]))
                    continue;
                if (moved)
                    Select(i);
                return i;
            }
            return -1;
        }

        static bool IsHiddenInTree(D2Element element)
        {
            for (; element != null; element = element.Parent)
                if (element.IsHidden)
                    return true;
            return false;
        }
    }
}
