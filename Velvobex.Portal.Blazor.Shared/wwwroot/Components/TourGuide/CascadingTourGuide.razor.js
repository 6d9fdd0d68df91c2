// CascadingTourGuide.razor.js: ES module for CascadingTourGuide; measures the step target and tooltip, scrolls the tour container, locks page scrolling and reports window resizes.

let onResize = null;

/** Calls the component's Resize() (debounced) whenever the window is resized. */
export function blazorTourGuideRegisterResize(dotNetRef) {
    if (onResize) window.removeEventListener('resize', onResize);
    let timer = 0;
    onResize = () => {
        clearTimeout(timer);
        timer = setTimeout(() => dotNetRef.invokeMethodAsync('Resize').catch(() => { /* component gone */ }), 100);
    };
    window.addEventListener('resize', onResize);
}

const savedOverflow = new Map();

/** Locks (true) or restores (false) scrolling of the page and of the tour container. */
export function blazorTourGuideDisableScroll(element, disable) {
    for (const el of [document.documentElement, document.body, element]) {
        if (!el) continue;
        if (disable && !savedOverflow.has(el)) {
            savedOverflow.set(el, el.style.overflow);
            el.style.overflow = 'hidden';
        } else if (!disable && savedOverflow.has(el)) {
            el.style.overflow = savedOverflow.get(el);
            savedOverflow.delete(el);
        }
    }
}

/** The element scrolls its own content when it is taller inside than out; otherwise the page scrolls. */
const scrollsItself = el => el.scrollHeight > el.clientHeight + 1 && getComputedStyle(el).overflowY !== 'visible';

/**
 * Measures element. Without relativeTo: viewport coordinates, with the window as the view.
 * With relativeTo (the tour container): Top/Left/Right/Bottom are positions in the container's
 * content (scroll included), View* are positions in the visible part, Body* the scrollable size
 * and Scroll* the current scroll, all of the container if it scrolls itself, else of the page.
 */
export function blazorTourGuideGetBoundingClientRect(element, relativeTo) {
    if (!element) return {};
    const r = element.getBoundingClientRect();
    const page = document.scrollingElement || document.documentElement;
    const result = (left, top, viewLeft, viewTop, view, scroller) => ({
        x: left, y: top, width: r.width, height: r.height,
        top, left, right: left + r.width, bottom: top + r.height,
        viewTop, viewLeft, viewRight: viewLeft + r.width, viewBottom: viewTop + r.height,
        viewWidth: view.width, viewHeight: view.height,
        bodyWidth: scroller.scrollWidth, bodyHeight: scroller.scrollHeight,
        scrollX: scroller === page ? window.scrollX : scroller.scrollLeft,
        scrollY: scroller === page ? window.scrollY : scroller.scrollTop
    });
    const windowView = { width: window.innerWidth, height: window.innerHeight };
    if (!relativeTo) return result(r.left, r.top, r.left, r.top, windowView, page);
    const b = relativeTo.getBoundingClientRect();
    if (scrollsItself(relativeTo)) {
        const viewLeft = r.left - b.left - relativeTo.clientLeft, viewTop = r.top - b.top - relativeTo.clientTop;
        return result(viewLeft + relativeTo.scrollLeft, viewTop + relativeTo.scrollTop, viewLeft, viewTop,
            { width: relativeTo.clientWidth, height: relativeTo.clientHeight }, relativeTo);
    }
    return result(r.left - b.left, r.top - b.top, r.left, r.top, windowView, page);
}

/** Scrolls the tour container to (x, y), or the page when the container does not scroll itself. */
export function blazorTourGuideSetParentElementScroll(element, x, y) {
    const target = element && scrollsItself(element) ? element : window;
    target.scrollTo({ left: +x || 0, top: +y || 0, behavior: 'auto' });
}

/** A computed style length of element in pixels, e.g. "margin-top" → 8. */
export function blazorTourGuideGetStyleNumber(element, property) {
    if (!element) return 0;
    return parseFloat(getComputedStyle(element).getPropertyValue(property)) || 0;
}
