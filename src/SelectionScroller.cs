/*
 * Lays out buttons at fixed horizontal steps inside a scroll view, tracks which one is at the
 * scroll position, and reports hover and selection changes to a parent menu. Init sizes the
 * content and sets scrollerWidth and parentMenu, which OnUpdate and OnItemClick depend on.
 * OnUpdate, called by the owner, advances any automatic scroll and derives selectedItem from the
 * scroll position. Item clicks and the next and previous buttons go through OnItemClick, which
 * scrolls, highlights and notifies the menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SelectionScroller : MonoBehaviour
{
	[HideInInspector]
	public int selectedItem = 0;
	private float startPosX;
	private float targetPosX;
	/// <summary>
	/// -1 means no automatic scroll is running; otherwise it is the progress from 0 to 1 of the
	/// current one.
	/// </summary>
	private float autoScrollTime = -1;
	public int horizontalStep = 260;
	public int itemMargin = 1;
	public bool selectOnScroll = false;
	public ScrollRect scrollView;

	public GameObject scrollContent;

	public Button nextBtn;
	public Button prevBtn;

	private float scrollerWidth;

	private List<SelectionBtnBase> itemList = new List<SelectionBtnBase>();
	private bcMenu parentMenu;

	public void Init(bcMenu inParentMenu, int numItems)
	{
		parentMenu = inParentMenu;

		RectTransform rectTransform = scrollContent.GetComponent<RectTransform>();
		RectTransform rectTransformParent = scrollView.GetComponent<RectTransform>();

		// Account for all items, plus padding so somewhere to the left/right
		int scrollSize = horizontalStep * numItems;
		// This makes the scrollable width (numItems − 1) · horizontalStep. For example, 5 items
		// with a step of 260 in an 800-wide view give a size of 1300 + 540 = 1840 and a
		// scrollerWidth of 1040, so the last item sits at full scroll.
		scrollSize += (int)(rectTransformParent.sizeDelta.x - horizontalStep);
		rectTransform.sizeDelta = new Vector2(scrollSize, rectTransformParent.sizeDelta.y);

		// Scrollable distance in content units; normalized positions are multiplied or divided by
		// it, so it is kept at least 1 (a single item leaves nothing to scroll).
		scrollerWidth = Mathf.Max(rectTransform.sizeDelta.x - rectTransformParent.sizeDelta.x, 1);

		rectTransform.transform.localPosition = new Vector2(scrollerWidth / 2, rectTransform.transform.localPosition.y);
	}

	public void AddItem(SelectionBtnBase btn, int srcIdx)
	{
		int itemIdx = itemList.Count;

		btn.gameObject.name = "T_"+itemIdx;
		btn.srcPartIdx = srcIdx;
		btn.transform.SetParent(scrollContent.transform, true);

		RectTransform content = scrollContent.GetComponent<RectTransform>();
		RectTransform rectTransform = btn.GetComponent<RectTransform>();

		Vector3 position = Vector3.zero;
		// Each item sits one horizontalStep after the previous one; with a step of 260 and the
		// content at x 0, index 2 lands at 520.
		position.x = itemList.Count * horizontalStep - content.anchoredPosition.x;

		rectTransform.localPosition = Vector3.zero;
		rectTransform.localScale = Vector3.one;
		rectTransform.anchoredPosition = position;

		itemList.Add(btn);

		// A per-call copy of the index is captured, so each button's listener reports its own
		// position.
		int idx = itemIdx;
		Button buttonComponent = btn.GetComponent<Button>();
		if(buttonComponent)
			buttonComponent.onClick.AddListener(()=>{ OnItemClick(idx, true); });
	}

	public void SetEnabled(bool enabled)
	{
		prevBtn.interactable = enabled;
		nextBtn.interactable = enabled;
		scrollView.enabled = enabled;
	}
		
	public int GetSelectedItemIdx()
	{
		// selectedItem indexes itemList; the value returned is the source index stored by AddItem.
		return itemList[selectedItem].srcPartIdx;
	}

	public int GetItemIdx(int srcIdx)
	{
		for(int i = 0; i < itemList.Count; ++i)
		{
			if(itemList[i].srcPartIdx == srcIdx)
			{
				return i;
			}
		}

		return -1;
	}

	public int GetNumItems()
	{
		return itemList.Count;
	}

	public SelectionBtnBase GetItem(int i)
	{
		if(i >= 0 && i < itemList.Count)
		{
			return itemList[i];
		}

		return null;
	}

	public void ScrollToItem(int targetIdx)
	{
		// Converts the normalized position into content units, the same units as step · index.
		startPosX = scrollView.horizontalNormalizedPosition * scrollerWidth;
		targetPosX = horizontalStep * targetIdx;
		if(startPosX != targetPosX) autoScrollTime = 0;
	}

	public void WiggleLock(int itemIdx)
	{
		SelectionBtnBase btn = GetItem(itemIdx);
		if(btn)
		{
			btn.WiggleLock();
		}
	}

	public void SetScrollPosition(int targetIdx)
	{
		startPosX = horizontalStep * targetIdx;
		targetPosX = horizontalStep * targetIdx;
		// Dividing back gives a normalized position: index 2 with a step of 260 and a width of
		// 1040 gives 0.5.
		scrollView.horizontalNormalizedPosition = targetPosX / scrollerWidth;
		autoScrollTime = -1.0f;
		selectedItem = targetIdx;
	}

	public void OnUpdate()
	{
		if(autoScrollTime != -1)
		{
			// The factor of 3 makes the scroll take about a third of a second, eased by sin(t·π/2)
			// so it decelerates into the target.
			autoScrollTime = Mathf.Clamp01(autoScrollTime + Time.deltaTime * 3.0f);
			scrollView.horizontalNormalizedPosition = Mathf.Lerp(startPosX, targetPosX, Mathf.Sin(autoScrollTime * Mathf.PI * 0.5f)) / scrollerWidth;
			if(autoScrollTime >= 1.0f)
			{
				autoScrollTime = -1;
				// Snaps exactly onto the target once progress reaches 1.
				scrollView.horizontalNormalizedPosition = targetPosX / scrollerWidth;
			}
		}

		int oldSel = selectedItem;

		float pos = scrollView.horizontalNormalizedPosition * scrollerWidth;

		// Rounds to the nearest item; for example, 400 / 260 = 1.54 gives item 2. The clamp keeps
		// the index inside the list when the view overscrolls.
		selectedItem = Mathf.RoundToInt(pos / horizontalStep);
		selectedItem = Mathf.Clamp(selectedItem, 0, itemList.Count - 1);
		// The parent is notified only on change. With selectOnScroll set, the item is also
		// highlighted and reported as selected, with directClick false.
		if(oldSel != selectedItem)
		{
			parentMenu.ScrollerHoverItemChanged(itemList[selectedItem].srcPartIdx);
			if(selectOnScroll) 
			{
				OnUpdateSelection(selectedItem);
				parentMenu.ScrollerItemSelected(itemList[selectedItem].srcPartIdx, false);
			}
		}

		// Recomputed every frame, so the buttons follow both SetEnabled and the ends of the list.
		prevBtn.interactable = scrollView.enabled && selectedItem > 0;
		nextBtn.interactable = scrollView.enabled && selectedItem < itemList.Count - 1;
	}

	public void ResetScroll()
	{
		scrollView.horizontalNormalizedPosition = 0;
		this.autoScrollTime = -1;
	}

	public void OnUpdateSelection(int selIdx)
	{
		for (int i = 0; i < itemList.Count; ++i)
		{
			itemList[i].SetSelected(i == selIdx);
		}
	}

	public void UnlockAllItems()
	{
		for(int i = 0; i < itemList.Count; ++i)
		{
			itemList[i].SetLocked(false, string.Empty);
		}
	}

	public void OnNextItemClick()
	{
		if(selectedItem < itemList.Count - 1)
		{
			OnItemClick(selectedItem + 1, false);
		}
	}

	public void OnPrevItemClick()
	{
		if(selectedItem > 0)
		{
			OnItemClick(selectedItem - 1, false);
		}
	}

	public void OnItemClick(int clickIdx, bool directClick)
	{
		// While scrolling is disabled, the click still reaches the parent, but neither the scroll
		// nor the highlight changes.
		if(scrollView.enabled)
		{
			ScrollToItem(clickIdx);
			OnUpdateSelection(clickIdx);
		}

		parentMenu.ScrollerItemSelected(itemList[clickIdx].srcPartIdx, directClick);
	}


}
