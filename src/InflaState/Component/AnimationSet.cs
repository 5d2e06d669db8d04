/*
 * One selectable entry in the list of forming sets. It holds the set's data and its zero-based
 * index, labels itself "state" plus the index plus one, and on click passes itself to
 * Phase3Controller.SelectAnimationSet. Close disables its button and shows the pick number it was
 * given; Open re-enables the button and clears that number.
 */
using UnityEngine;
using UnityEngine.UI;
using InflaState.Data;

namespace InflaState.Component
{
    public class AnimationSet : MonoBehaviour
    {
        public Data.FormingSet formingSetInfo;
        public int animationSetIndex;

        public Text animationSetNameText;
        public Text selectedIndexText;

        public void SetFormingSetInfo(Data.FormingSet formingSetInfo, int animationSetIndex)
        {
            this.formingSetInfo = formingSetInfo;
            Rename(animationSetIndex);
        }

        public void Rename(int animationSetIndex)
        {
            this.animationSetIndex = animationSetIndex;
            UpdateName();
        }
        public void UpdateName()
        {
            // Index 0 shows as "state 1".
            animationSetNameText.text = "state " + (animationSetIndex + 1);
        }

        public void OnClick()
        {
            Singleton<Phase3Controller>.singleton.SelectAnimationSet(this);
        }

        /// <summary>
        /// The action runs whenever the Button on this same object is clicked.
        /// </summary>
        public void AddListener(System.Action onClickEvent)
        {
            GetComponent<Button>().onClick.AddListener(()=>
            {
                onClickEvent();
            });
        }

        public void Close(int index)
        {
            GetComponent<Button>().interactable = false;
            selectedIndexText.text = index.ToString();
        }
        public void Open()
        {
            GetComponent<Button>().interactable = true;
            selectedIndexText.text = "";
        }
    }
}
