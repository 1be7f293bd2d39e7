/*
 * Tracks the current image search and its page. Repeating the same text and key moves to the next
 * page, until the total count reported by PixabayManager is reached; then it goes back to page 1.
 */
using UnityEngine;

namespace TelneMex.Pixabay
{
    public class PixabayPageController : MonoBehaviour
    {
        [SerializeField] private PixabayManager pixabayManager;

        private string apiKey = string.Empty;

        private int maxRequests = 1;
        private int page = 1;
        private string searchText = string.Empty;

        public void Start()
        {
            pixabayManager.OnMaxResultsCount.AddListener(SetMaxRequest);
        }

        private void SetMaxRequest(string max)
        {
            // If parsing fails, maxRequests becomes 0, so the next repeated search goes back to
            // page 1.
            int.TryParse(max, out maxRequests);
        }

        public void SearchRequest(string searchRequestText, string key)
        {
            if (string.Compare(searchRequestText, searchText) == 0 &&
                string.Compare(key, apiKey) == 0)
            {
                // With maxRequests 45: page 1 gives 20 ≤ 45, so page 2; page 2 gives 40 ≤ 45, so
                // page 3; page 3 gives 60 > 45, so back to page 1.
                if (page * 20 <= maxRequests)
                    page++;
                else
                    page = 1;

                pixabayManager.SearchImages(searchRequestText, page, key);
            }
            else
            {
                page = 1;
                pixabayManager.SearchImages(searchRequestText, page, key);
                searchText = searchRequestText;
                apiKey = key;
            }
        }

        /// <summary>
        /// Clearing the text and key makes the next search count as new and start at page 1.
        /// </summary>
        public void Reset()
        {
            searchText = string.Empty;
            apiKey = string.Empty;
            page = 1;
        }
    }
}
