/*
 * Fills a dropdown from the configured categories at start. Each category gets a heading instance
 * under the content, and each hint gets an item instance under its category. Clicking an item
 * passes its text to HintManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class PreBuildHintController : MonoBehaviour
{
    public List<HintCategory> hints;

    public GameObject dropdown;

    public GameObject dropdownContent;

    public GameObject hintCategoryPrefab;
    public GameObject hintItemPrefab;

    public void Start()
    {
        PopulateDropdown();
    }
    
    private void PopulateDropdown()
    {
        // Existing children are destroyed first; Destroy takes effect at the end of the frame, so
        // child indices stay valid during the loop.
        for (var i = 0; i < dropdownContent.transform.childCount; i++) {
            Destroy(dropdownContent.transform.GetChild(i).gameObject);
        }
        foreach (var hintCategory in hints)
        {
            var categoryObj = Instantiate(hintCategoryPrefab, dropdownContent.transform);
            categoryObj.GetComponent<HintCategoryController>().SetText(hintCategory.categoryName);
            foreach (var hint in hintCategory.hints)
            {
                var item = Instantiate(hintItemPrefab, categoryObj.transform).GetComponent<HintItemController>();
                item.SetLabel(hint);
                item.hintClicked.AddListener(text => HintManager.Instance.SetHint(text));
            }
        }

    }
    
    public void ToggleDropdown()
    {
        dropdown.SetActive(!dropdown.activeSelf);
    }
}
