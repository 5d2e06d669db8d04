/*
 * Shows one Data.Page on the Button this component requires. Rename writes the new name into
 * pageInfo and then copies it to the label text, so the data and the label match.
 */
using UnityEngine;
using UnityEngine.UI; 

namespace InflaState.Component
{
    [RequireComponent(typeof(Button))]
    public class Page : MonoBehaviour
    {
        public Data.Page pageInfo; // 페이지 information
        public Text pageNameText; // 다각도 step
        /// <summary>
        /// Must be called before Rename or UpdateName, because both of them read pageInfo.
        /// </summary>
        public void SetPageInfo(Data.Page pageInfo) // 페이지 셋팅
        {
            this.pageInfo = pageInfo;
            UpdateName();
        }
        public void Rename(string newName)
        {
            pageInfo.name = newName; // top or head or tail
            UpdateName();
        }
        public void UpdateName()
        {
            pageNameText.text = pageInfo.name; // top or head or tail
        }
        public void AddListener(System.Action onClickEvent)
        {
            // Listeners build up: each call adds one more action to run on the same click.
            GetComponent<Button>().onClick.AddListener(() => { onClickEvent(); });
        }
        public void Open()
        {
            GetComponent<Button>().interactable = false; // 비활성화
        }
        public void Close()
        {
            GetComponent<Button>().interactable = true;
        }
    }
}
