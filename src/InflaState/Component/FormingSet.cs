/*
 * Ties a UI text label and Button to one Data.FormingSet and its position in a list. The label
 * shows the position counted from one. A click clears the highlight on all editor components and
 * highlights the ones this set lists. It then passes this component to the phase-2 controller.
 * SetFormingSetInfo must run before OnClick, because OnClick reads formingSetInfo.
 */
using UnityEngine;
using UnityEngine.UI;

namespace InflaState.Component
{
    public class FormingSet : MonoBehaviour
    {
        public Data.FormingSet formingSetInfo; // 앞면 정보들
        public int formingSetIndex;
        public Text formingSetNameText;
        /// <summary>
        /// Stores the data first, then renames, so the label is refreshed from the new index.
        /// </summary>
        public void SetFormingSetInfo(Data.FormingSet formingSetInfo, int formingSetIndex) // 앞면 셋팅
        {
            this.formingSetInfo = formingSetInfo;
            Rename(formingSetIndex);
        }
        public void Rename(int formingSetIndex) // 앞면 이름 바꿈
        {
            this.formingSetIndex = formingSetIndex;
            UpdateName();
        }
        public void UpdateName() // 앞면 이름 업데이트
        {
            // The label counts from one: index 0 shows "state 1" and index 2 shows "state 3".
            formingSetNameText.text = $"state {formingSetIndex + 1}";
        }
        public void OnClick()
        {
            // The reset comes first so that only this set's components stay highlighted. Each
            // entry in componentIndices must be a valid index into components.
            Singleton<EditorSpaceController>.singleton.ResetMaterialOfComponents(); // 재질 리셋
            foreach (var item in formingSetInfo.componentIndices)
            {
                Singleton<EditorSpaceController>.singleton.components[item].SetClickMaterial(true); // 클릭 재질부여
            }
            Singleton<Phase2Controller>.singleton.UpdateFormingSetInteractableStatus(this); // 현재 클릭 앞면 정보 보냄
        }
        public void AddListener(System.Action onClickEvent) // 앞면 클릭 이벤트 등록
        {
            // Each call adds another listener and keeps the old ones, so one click runs every
            // registered action.
            GetComponent<Button>().onClick.AddListener(() => { onClickEvent(); });
        }
        public void Close() // 앞면 버튼 비활성화
        {
            GetComponent<Button>().interactable = false;
        }
        public void Open() // 앞면 버튼 활성화
        {
            GetComponent<Button>().interactable = true;
        }

    }
}
