using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace InflaState.Component
{
    public class StepBtn : MonoBehaviour
    {
        public int stepIndex; // 3
        public Text stepText; // step 3
        public Text setText; // - A, B
        public List<Transform> details; // 세부사항
        public bool isExtend = false; // 확장상태 false
        public void SetStepInfo(int stepIndex, string stepString, string status = "") // 각 다각도(step)별 셋팅
        {
            this.stepIndex = stepIndex; // 3
            // An empty status leaves just "Step 3"; otherwise it reads "Step 3: status".
            stepText.text = $"Step {stepIndex}{(status != "" ? ": " + status : "")}"; // step 3
            setText.text = $"{stepString}"; // - 이름
            // Indexing throws if stepDetails has no entry for this index, even for step 0, since
            // this runs before the early return.
            List<string> stepDetail = Singleton<Phase3Controller>.singleton.stepDetails[stepIndex]; // step index에 해당하는 설명 입력 스트링 저장

            if (stepIndex == 0) // step이 0인 경우 리턴
                return; 
            // Details go directly after this button in the steps view; the pin advances past each
            // inserted row so order is spacing, detail, spacing, detail, spacing.
            int siblingPin = transform.GetSiblingIndex(); // siblingPin 은 새로운 배열에 위치하는 index
            AddSpacing(ref siblingPin); // 간격 정리
            for (int i = 0; i < stepDetail.Count; i++) // step 개수만큼
            {
                AddDetail(ref siblingPin, stepDetail[i], i); // 다각도 설명 step 추가
                AddSpacing(ref siblingPin);
            }
            // Rows start hidden. Calling this twice adds a second set of rows, since details is
            // never cleared.
            SetExtend(false); // 접혀있는 형태
        }
        public void OnClick() // 다각도 클릭 시
        {
            Singleton<Phase3Controller>.singleton.ClickAnimationStep(stepIndex); // 다각도 클릭 시 그 step으로 생성해 보여주는 함수 구현
            // Step 0 still triggers the animation but has no detail rows to fold.
            if (stepIndex == 0) // step0은 펼칠 필요가 없음
                return;
            if(isExtend)
                SetExtend(false); // 펼쳐지지 않은 상태
            else
                SetExtend(true); // 펼쳐진 상태
        }
        private void SetExtend(bool isExtend) // Step 펼치는 함수
        {
            this.isExtend = isExtend;
            foreach (var item in details) // 펼쳐진 설명 step 개수만큼 거쳐감
            {
                item.gameObject.SetActive(isExtend); // 설명 step 표시 여부
            }
        }
        private void AddDetail(ref int siblingIndex, string stepDetail, int stepDetailIndex) // siblingIndex은 새로운 배열자체의 index / stepDetail은 내용 / stepDeatailIndex는 2단계 설명일 때 3-1이런 반복되는 index
        {
            Transform detail = Instantiate(Singleton<Phase3Controller>.singleton.stepDetailPrefab, Singleton<Phase3Controller>.singleton.stepsViewRoot).transform; // 2단계 설명 프리팹 자체를 부모 transform으로 넣어주고, 스택뷰의 하위 객체로 만들어줌
            details.Add(detail); // 배열 맨 뒤에 추가
            // Every new row is placed one past the previous one, keeping rows in insertion order
            // below the button.
            detail.SetSiblingIndex(siblingIndex + 1); // siblingIndex + 1(기존 새로운 배열의 index) 해당하는 배열로 이동
            siblingIndex++; // 새로운 배열자체의 index +1
            detail.GetComponent<Text>().text = $"  Step {stepIndex}-{stepDetailIndex + 1}: {stepDetail}"; // 세부설명
        }
        private void AddSpacing(ref int siblingIndex) // siblingIndex은 새로운 배열자체의 index
        {
            Transform spacing = Instantiate(Singleton<Phase3Controller>.singleton.spacingPrefab, Singleton<Phase3Controller>.singleton.stepsViewRoot).transform;
            details.Add(spacing);
            spacing.SetSiblingIndex(siblingIndex + 1);
            siblingIndex++;
        }
    }
}
