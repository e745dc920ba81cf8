using UnityEngine;
using UnityEngine.UI;

namespace DalbeNix.IncremenTool {
    [RequireComponent(typeof(CanvasRenderer))]
    [ExecuteInEditMode]
    public class ButtonTintChildren : MonoBehaviour {
        public bool alphaOnly = false;
        
        public Graphic[] ignored;

        private Button Button {
            get { return button ?? (button = GetComponentInChildren<Button>()); }
        }

        private Button button;

        private bool? wasButtonInteractable;

        private void Update() {
            var button = Button;

            if (button != null) {
                bool? isButtonInteractable = null;

#if UNITY_EDITOR
                if (Application.isPlaying) {
                    isButtonInteractable = button.interactable;
                    wasButtonInteractable = isButtonInteractable;
                } else {
                    isButtonInteractable = wasButtonInteractable ?? button.interactable;
                    wasButtonInteractable = isButtonInteractable;
                }
#else
                isButtonInteractable = wasButtonInteractable ?? button.interactable;
                wasButtonInteractable = isButtonInteractable;
#endif
                UpdateChildren();
            } else {
                wasButtonInteractable = null;
            }
        }

        private void UpdateChildren() {
            Graphic[] graphics = GetComponentsInChildren<Graphic>(true);

            Button button = Button;

            foreach (Graphic graphic in graphics) {
                if (button != null && (graphic == button || graphic == button.targetGraphic)) {
                    continue;
                }

                if (IsIgnored(graphic)) {
                    continue;
                }

                Color c = graphic.color;

                Graphic selectable = button.targetGraphic;

                if (!selectable) {
                    selectable = GetComponentInChildren<Graphic>();
                }

                if (alphaOnly) {
                    c.a = selectable.color.a;
                } else {
                    c = selectable.color;
                }

                if (alphaOnly) {
                    c.a *= button.colors.colorMultiplier;
                } else {
                    c *= button.colors.colorMultiplier;
                }

                graphic.color = c;
            }
        }

        private bool IsIgnored(Graphic graphic) {
            if (ignored != null) {
                foreach (Graphic ignoredGraphic in ignored) {
                    if (ignoredGraphic == graphic) {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
