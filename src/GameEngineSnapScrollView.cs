/*
 * Snaps a Unity ScrollRect's content to item-sized pages along its scroll axis, driven by drags,
 * input-axis buttons, code calls or the focused UI object. RebuildContent measures the viewport
 * and active children, can add LayoutElements, sizes the content, and records its extreme
 * positions plus one anchor position per page; LateUpdate reruns it whenever the active-child
 * count, viewport size or autoLayoutChildren differs from the cached values. Page moves either set
 * the normalized position at once or set lerpTarget, which LateUpdate approaches each frame before
 * reporting the landed page. PageChanged stores selectedPage, raises onPageChange and updates the
 * indicators, which are inverted when vertical.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Awake and LateUpdate also run in the editor, so layout and page anchors follow edits; Update
/// returns early outside play mode.
/// </summary>
[ExecuteInEditMode]
public class GameEngineSnapScrollView : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public delegate void PageSnapChange(int page, Transform transform);
    /// <summary>
    /// Handlers get the page and the active child at that index, or null when the page is not below
    /// countItems.
    /// </summary>
    public event PageSnapChange onPageChange;

    public bool autoLayoutChildren;
    /// <summary>
    /// Compared with autoLayoutChildren in LateUpdate so that toggling the flag triggers a rebuild.
    /// </summary>
    private bool cachedAutoLayoutChildren;

    /// <summary>
    /// Both must be positive: they are divisors for itemSize, content size and page count in
    /// RebuildContent.
    /// </summary>
    public int itemsVisibleAtOnce = 1;
    public int itemsPerPage = 1;

    public int selectedPage;
    protected int countItems;
    protected int pages;


    public GameEngineScrollIndicators scrollIndicators;

    protected UnityEngine.UI.ScrollRect scrollRect;
    protected RectTransform scrollRectTransform;
    protected RectTransform contentRectTransform;

    protected bool lerp;
    protected Vector3 lerpTarget;
    protected Vector2 cachedScrollRectSize    = new Vector2(0, 0);
    /// <summary>
    /// Page from CurrentPage at drag start; fast-swipe steps in ScrollLeft and ScrollRight are
    /// measured from it.
    /// </summary>
    protected int pageOnDragStart;
	public bool  useFastSwipe                 = true;
	public int   fastSwipeThreshold           = 10;
    /// <summary>
    /// The timer is armed in OnBeginDrag, the counter grows once per LateUpdate frame, and
    /// OnEndDrag treats a drag as fast only when it ended within fastSwipeTarget frames.
    /// </summary>
    protected bool fastSwipeTimer;
    protected int fastSwipeCounter;
    protected bool fastSwipe;
    protected int fastSwipeTarget             =  10;
    /// <summary>
    /// Resized to countItems, but only the first pages entries are filled.
    /// </summary>
    protected Vector3[] pagesAnchorPosition;
    /// <summary>
    /// Max is the content's local position at normalized position 0 and min at normalized 1, on the
    /// scroll axis.
    /// </summary>
    protected float contentMinPosition;
    protected float contentMaxPosition;
    protected float contentSize;
    protected float itemSize;
    protected bool horizontal;

    /// <summary>
    /// Lets OnDrag call OnBeginDrag once per drag; OnEndDrag sets it back.
    /// </summary>
    protected bool startDrag                  = true;
    protected Vector3 positionOnDragStart     = new Vector3();

    public Transform content
    {
        get { return scrollRect.content; }
    }

    public void Awake()
    {
        // Requires a ScrollRect on this GameObject with an assigned content.
        scrollRect            = GetComponent<UnityEngine.UI.ScrollRect>();
        scrollRectTransform   = scrollRect.GetComponent<RectTransform>();
        contentRectTransform  = scrollRect.content.GetComponent<RectTransform>();


        // Evaluated only here, so axis names changed after Awake do not switch the matching action
        // on or off.
        buttonAxisScrollLeftEnabled=!string.IsNullOrEmpty(buttonAxisScrollLeft);
        buttonAxisScrollRightEnabled=!string.IsNullOrEmpty(buttonAxisScrollRight);
        buttonAxisSelectLeftEnabled=!string.IsNullOrEmpty(buttonAxisSelectLeft);
        buttonAxisSelectRightEnabled=!string.IsNullOrEmpty(buttonAxisSelectRight);
    }

    public int GetActiveChildren()
    {
        int count=0;
        // Counts only direct children whose own active flag is set; these are the items that pages
        // are built from.
        foreach(Transform child in contentRectTransform)
        {
            if(child.gameObject.activeSelf)
            {
                count++;
            }
        }
        return count;
    }

    public void RebuildContent()
    {
        // When the ScrollRect allows both axes, the horizontal one is used.
        horizontal=scrollRect.horizontal;

        cachedScrollRectSize=scrollRectTransform.rect.size;
        countItems              = GetActiveChildren();

        cachedAutoLayoutChildren=autoLayoutChildren;
        if(horizontal)
        {
            // For example, a 600-unit-wide viewport with itemsVisibleAtOnce 3 gives itemSize 200.
            itemSize                = scrollRectTransform.rect.size.x / itemsVisibleAtOnce;
        }
        else
        {
            itemSize                = scrollRectTransform.rect.size.y / itemsVisibleAtOnce;

        }

        // Each active child gets a minimum size of one item along the scroll axis and zero across
        // it.
        if (autoLayoutChildren && countItems > 0)
        {
            // add layout elements for each child element
            foreach (Transform ct in contentRectTransform)
            {
                // skip inactive
                if (!ct.gameObject.activeSelf)
                    continue;

                UnityEngine.UI.LayoutElement lt = ct.GetComponent<LayoutElement>();
                if (lt == null)
                {
                    lt = ct.gameObject.AddComponent<LayoutElement>();
                }

                // set layout element dimensions to match the scroll rect
                // we need to change the correct dimension according to the direction scroll
                if (horizontal)
                {
                    lt.minWidth = itemSize;
                    lt.minHeight = 0;
                }
                else
                {
                    lt.minHeight = itemSize;
                    lt.minWidth = 0;
                }
            }
        }

        // set width of scrollable area to be n* scrollRect, with 2 visible at once, snapping will be n - 1 (each scroll)
        float contentSize=itemSize*countItems/itemsPerPage;
        // Example: itemSize 200, six items and itemsPerPage 1 give content 1200 units long.
        if(horizontal)
        {
            contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, contentSize);
        }
        else
        {
            contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, contentSize);
        }

        System.Array.Resize<Vector3>(ref pagesAnchorPosition, countItems);
        pages = 0;
        if (countItems > 0)
        {

            // store current scroll rect
            float horizontalScroll=scrollRect.horizontalNormalizedPosition;
            float verticalScroll  =scrollRect.verticalNormalizedPosition;

            // define pages and page sizes (width of each scroll element)
            if(itemsVisibleAtOnce==1)
            {
                // With one item visible every item is a page; otherwise the count is items per
                // page minus the items visible plus one, using integer division. Six items,
                // itemsPerPage 1 and three visible give 4 pages; seven items, itemsPerPage 2 and
                // two visible give 2. The result is never below 1.
                pages               = Mathf.Max(countItems - itemsVisibleAtOnce + 1, 1);
            }
            else
            {
                pages               = Mathf.Max(countItems/itemsPerPage - itemsVisibleAtOnce + 1, 1);
            }

            // min position for a page definition
            if(horizontal)
            {
                // The extremes are found by driving the normalized position to 0 and then 1 and
                // reading the content's local position after each.
                scrollRect.verticalNormalizedPosition=0;
                scrollRect.horizontalNormalizedPosition=0;
                contentMaxPosition    = contentRectTransform.localPosition.x;
                scrollRect.horizontalNormalizedPosition=1;
                contentMinPosition    = contentRectTransform.localPosition.x;
            }
            else
            {
                scrollRect.verticalNormalizedPosition=0;
                scrollRect.horizontalNormalizedPosition=0;
                contentMaxPosition    = contentRectTransform.localPosition.y;
                scrollRect.verticalNormalizedPosition=1;
                contentMinPosition    = contentRectTransform.localPosition.y;
            }

            // restore current scroll rect
            scrollRect.horizontalNormalizedPosition = horizontalScroll;
            scrollRect.verticalNormalizedPosition=  verticalScroll;

            // Total travel along the axis, used by CurrentPage as its clamp.
            this.contentSize        = contentMaxPosition - contentMinPosition;

            // define pages and their locations
            for (int i = 0; i < pages; i++)
            {
                if(horizontal)
                {
                    // Page i sits itemSize further from the max position than page i-1; with max 0
                    // and itemSize 200 the anchors are 0, -200, -400 and so on. The other
                    // coordinates keep their current values.
                    pagesAnchorPosition[i] = new Vector3(
                        contentMaxPosition - (itemSize * i),
                        contentRectTransform.localPosition.y,
                        contentRectTransform.localPosition.z);
                }
                else
                {
                    pagesAnchorPosition[i] = new Vector3(
                        contentRectTransform.localPosition.x,
                        contentMaxPosition - (itemSize * i),
                        contentRectTransform.localPosition.z);
                }
            }

            // restore page
            ScrollToIntern(selectedPage, true);

            // ScrollToIntern does not update the indicators, so they are set here.
            if (scrollIndicators != null)
                scrollIndicators.SetPage(horizontal ? selectedPage : pages - selectedPage - 1, pages);
        }
    }

    /// <summary>
    /// Scrolls only when the node's item lies outside the visible range, to its nearest edge by
    /// default or to the far edge with scrollEntirePage.
    /// </summary>
    public void EnsureVisible(Transform node, bool immediately = false, bool scrollEntirePage = false)
    {
        RectTransform rt  =node.GetComponent<RectTransform>();

        int firstPageInView, lastPageInView;

        // The item index comes from the anchored position along the scroll axis (downwards when
        // vertical) divided by the item size, both truncated to integers.
        int nodePage = (int)(horizontal ? rt.anchoredPosition.x : -rt.anchoredPosition.y) / (int)itemSize;

        // Example with three visible: item 3 gives range 1 to 3; selected page 0 scrolls to 1 (or
        // 3), page 4 scrolls to 3 (or 1), and pages 1 to 3 stay put.
        firstPageInView = nodePage - (itemsVisibleAtOnce - 1);
        if (firstPageInView < 0)
        {
            firstPageInView = 0;
        }

        lastPageInView  = nodePage;

        if (selectedPage < firstPageInView)
        {
            // scroll left
            ScrollTo(scrollEntirePage ? lastPageInView : firstPageInView, immediately);
        }
        else if (selectedPage > lastPageInView)
        {
            // scroll right
            ScrollTo(scrollEntirePage ? firstPageInView : lastPageInView, immediately);
        }
    }

    public void EnsureVisibleOnSelect(Transform node)
    {
        EnsureVisible(node);
    }

    /// <summary>
    /// Moves the view without reporting a page change; with no pages it resets the normalized
    /// position and stops any animation.
    /// </summary>
    private void ScrollToIntern(int page, bool immediate = false)
    {
        if (pages == 0)
        {
            lerp = false;
            if(horizontal)
            {
                scrollRect.horizontalNormalizedPosition = 0f;
            }
            else
            {
                scrollRect.verticalNormalizedPosition = 0f;
            }
            return;
        }

        page = Math.Min(page, pages - 1);
        page = Math.Max(page, 0);

        if (immediate)
        {
            lerp = false;
            if(horizontal)
            {
                // Maps page to 0..1, e.g. page 2 of 5 gives 0.5.
                scrollRect.horizontalNormalizedPosition =  (pages > 1 ? ((float)page) / ((float)(pages - 1)) : 0f);
            }
            else
            {
                scrollRect.verticalNormalizedPosition =  (pages > 1 ? ((float)page) / ((float)(pages - 1)) : 0f);
            }
        }
        else
        {
            lerp            = true;
            // LateUpdate carries out the animated move.
            lerpTarget      = pagesAnchorPosition[page];
        }
    }

    /// <summary>
    /// Reports the clamped page at once, before any animation finishes; LateUpdate reports again
    /// when it lands.
    /// </summary>
    public void ScrollTo(int page, bool immediate = false)
    {
        if (pages == 0)
        {
            return;
        }
        page = Math.Min(page, pages - 1);
        page = Math.Max(page, 0);
        ScrollToIntern(page, immediate);
        PageChanged(page);
    }

    /// <summary>
    /// Does nothing for a transform that is not a direct child of content; an inactive node takes
    /// the index of the next active one, and ScrollTo clamps indexes beyond the last page.
    /// </summary>
    public void ScrollToNode(Transform node, bool immediate = false)
    {
        // p counts only active children, as pages do.
        int p = 0;

        foreach (Transform ct in contentRectTransform)
        {
            if (ct == node)
            {
                ScrollTo(p, immediate);
                return;
            }
            if (ct.gameObject.activeSelf)
                p++;
        }
    }

    /// <summary>
    /// At the ends ScrollTo's clamp keeps the page unchanged.
    /// </summary>
    public void ScrollNext(bool immediate = false)
    {
        int nextPage = selectedPage + 1;
        ScrollTo(nextPage, immediate);
    }

    public void ScrollPrev(bool immediate = false)
    {
        int prevPage = selectedPage - 1;
        ScrollTo(prevPage, immediate);
    }

    /// <summary>
    /// Returns the index-th active direct child, or null for an index that is negative or too
    /// large.
    /// </summary>
    public Transform GetActiveChild(int index)
    {
        foreach (Transform ct in contentRectTransform)
        {
            if (!ct.gameObject.activeSelf)
                continue;

            if (index == 0)
            {
                return ct;
            }
            index--;
        }

        return null;
    }

    private void PageChanged(int page)
    {
        selectedPage=page;
        if(onPageChange!=null)
        {
            Transform node =null;
            // CurrentPage can return pages, which may equal countItems, so the node lookup is
            // skipped in that case.
            if(selectedPage>=countItems)
            {
                node=null;
            }
            else
            {
                node=GetActiveChild(selectedPage);
            }
            onPageChange(selectedPage,node);
        }
        if (scrollIndicators != null)
        {
            // invert the list on the visual
            if(horizontal)
            {
                scrollIndicators.SetPage(selectedPage, pages);
            }
            else
            {
                scrollIndicators.SetPage(pages - selectedPage - 1, pages);
            }
        }
    }

    /// <summary>
    /// Rebuilds before animating so the lerp uses fresh anchor positions.
    /// </summary>
    public void LateUpdate()
    {
        // check for changes on scroll rect size/active items and re-init if needed
        if (GetActiveChildren() != countItems || !(scrollRectTransform.rect.size.Equals(cachedScrollRectSize)) || cachedAutoLayoutChildren!=autoLayoutChildren)
        {
            RebuildContent();
        }

        // update position if needed (after drag)
        if(lerp)
        {
            float distanceBefore = Vector3.Distance(contentRectTransform.localPosition, lerpTarget);
            // Moves a fixed fraction of the remaining distance using unscaled time, e.g. 25% per
            // frame at 60 fps, so pausing via timeScale does not stop it.
            contentRectTransform.localPosition = Vector3.Lerp(contentRectTransform.localPosition, lerpTarget, 15 * Time.unscaledDeltaTime);
            float distanceAfter = Vector3.Distance(contentRectTransform.localPosition, lerpTarget);

            // Stops within one unit or when a step moved further away, then lands exactly and
            // reports the page it settled on.
            if (distanceAfter < 1f || distanceBefore < distanceAfter)
            {
                contentRectTransform.localPosition=lerpTarget;
                lerp=false;
                PageChanged(CurrentPage());
            }
        }

        // handle swipe fast
        if(fastSwipeTimer)
        {
            fastSwipeCounter++;
	    }

        // Follows the GameEngineInput selection when it lies anywhere under the content.
        if (Application.isPlaying && autoscrollToFocusNode)
        {
            // get selected game object
            GameObject selected = GameEngineSingleton<GameEngineInput>.Instance.justSelectedGameObject;

            if(selected!=null && selected.transform.IsChildOf(scrollRect.content))
            {
                EnsureVisibleOnSelect(selected.transform);
            }
        }
    }

    public string buttonAxisScrollLeft;
    public string buttonAxisScrollRight;

    private bool buttonAxisScrollLeftEnabled;
    private bool buttonAxisScrollRightEnabled;

    public string buttonAxisSelectLeft;
    public string buttonAxisSelectRight;

    private bool buttonAxisSelectLeftEnabled;
    private bool buttonAxisSelectRightEnabled;

    public bool autoscrollToFocusNode;

    /// <summary>
    /// Each action needs its axis name set, the button pressed this frame, and this GameObject
    /// selected in GameEngineInput.
    /// </summary>
    public void Update()
    {
        if (!Application.isPlaying)
            return;

        if(buttonAxisScrollLeftEnabled && GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(buttonAxisScrollLeft) && GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject))
        {
            ScrollPrev();
        }
        if(buttonAxisScrollRightEnabled && GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(buttonAxisScrollRight) && GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject))
        {
            ScrollNext();
        }
        if(buttonAxisSelectRightEnabled && GameEngineSingleton<GameEngineInput>.Instance.GetButtonDown(buttonAxisSelectRight) && GameEngineSingleton<GameEngineInput>.Instance.IsObjectSelected(gameObject))
        {
            // Selects the active child after the current page by sending a submit event to its
            // Button, then scrolls to it.
            int nextPage = selectedPage + 1;

            Transform child=GetActiveChild(nextPage);
            if(child!=null)
            {
                // select child
                Button bt=child.GetComponent<Button>();
                if(bt!=null)
                {
                    PointerEventData dummy = new PointerEventData(EventSystem.current);
                    ExecuteEvents.Execute(bt.gameObject,dummy,ExecuteEvents.submitHandler);
                }

                // ensure visible
                ScrollToNode(child);
            }
        }
    }

    /// <summary>
    /// Fast-swipe step: advances itemsVisibleAtOnce pages from the drag-start page, clamped to the
    /// last one, e.g. start 1, three visible, four pages gives 3.
    /// </summary>
    private void ScrollRight()
    {
        if (pages == 0)
            return;
        
        if (pageOnDragStart < pages - 1)
        {
            int page=Mathf.Min(pages - 1,pageOnDragStart + itemsVisibleAtOnce);
            lerp = true;
            lerpTarget = pagesAnchorPosition[page];
            PageChanged(page);
            
        }

    }

    /// <summary>
    /// Mirror of ScrollRight, stepping back and clamped at page 0.
    /// </summary>
    private void ScrollLeft()
    {
        if (pages == 0)
            return;

        if (pageOnDragStart > 0)
        {
            int page=Mathf.Max(0,pageOnDragStart - itemsVisibleAtOnce);
            lerp = true;
            lerpTarget = pagesAnchorPosition[page];
            PageChanged(page);
        }

    }

    //********************
    // Interfaces
    //********************

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Also reached through OnDrag when startDrag is set; the pointer position is in screen
        // pixels.
        fastSwipeCounter=0;
        fastSwipeTimer=true;

        // record positions

        positionOnDragStart=eventData.position;

        // record current page

        pageOnDragStart     = CurrentPage();

    }

    /// <summary>
    /// Converts the content's offset from its max position into the nearest page. Example: max 0,
    /// local x -290, itemSize 200 gives 1.45, rounded to page 1. The result is clamped to 0..pages.
    /// </summary>
    public int CurrentPage()
    {
        float currentDimension;

        if(horizontal)
        {
            currentDimension=contentMaxPosition-contentRectTransform.localPosition.x;
        }
        else
        {
            currentDimension=contentMaxPosition-contentRectTransform.localPosition.y;
        }

        currentDimension    = Mathf.Clamp(currentDimension, 0, contentSize);
        float pageLocation  = (currentDimension / itemSize);
        int page            = Mathf.Clamp(Mathf.RoundToInt(pageLocation), 0, pages);

        return page;
    }

    /// <summary>
    /// diff is positive when the pointer moved left or down, which advances to the next page.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData)
    {
        startDrag=true;

        float diff=0;
        if(horizontal)
        {
            diff=positionOnDragStart.x-eventData.position.x;
        }
        else
        {
            diff=positionOnDragStart.y-eventData.position.y;
        }

        if(useFastSwipe)
        {
            fastSwipe=false;
            fastSwipeTimer=false;

            // A swipe is fast only if it is short in frames and longer than fastSwipeThreshold
            // pixels on the scroll axis.
            if(fastSwipeCounter<=fastSwipeTarget && Math.Abs(diff)>fastSwipeThreshold)
            {
                fastSwipe=true;
            }
            if(fastSwipe)
            {
                // on fast swipe always advance one page
                if(diff>0)
                {
                    ScrollRight();
                }
                else
                {
                    ScrollLeft();
                }
            }
            else
            {
                // set page
                if (pages == 0)
                    return;

                // Snapping to the nearest page reports the change only when the lerp ends in
                // LateUpdate.
                lerp=true;

                // snap to current page
                int page=CurrentPage();
                lerpTarget = pagesAnchorPosition[page];
            }
        }
        else
        {
            // immediate snap

            if (pages == 0)
                return;
            
            lerp=true;

            // snap to current page
            int page=CurrentPage();
            lerpTarget = pagesAnchorPosition[page];
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Stops any running snap so it does not fight the user's drag.
        lerp=false;
        if(startDrag)
        {
            OnBeginDrag(eventData);
            startDrag=false;
        }
    }
}
