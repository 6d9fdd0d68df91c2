// history.js: ES module for HistoryService; while navigation is prevented it asks before the page is left (reload, close, back/forward, links).
const MESSAGE = 'Changes you made may not be saved. Leave this page?';
let prevent = false;
let guardUrl = null; // address of the page under guard; an extra history entry sits on top of it
let skipNext = false;

function pushGuard() {
    guardUrl = location.href;
    history.pushState({ ...(history.state || {}), historyGuard: true }, '', location.href);
}

/** Turns the guard on or off (HistoryService.SetPreventNavigation). */
export function setShouldPreventNavigation(value) {
    prevent = !!value;
    if (prevent) {
        if (guardUrl !== location.href) pushGuard();
    } else if (guardUrl === location.href && history.state && history.state.historyGuard) {
        guardUrl = null;
        skipNext = true;
        history.back(); // drop the guard entry again; this step changes nothing the app can see
    }
}

// Reload, closing the tab, typing another address: the browser's own prompt.
window.addEventListener('beforeunload', e => {
    if (!prevent) return;
    e.preventDefault();
    e.returnValue = '';
});

// Back/forward: leaving the guard entry lands on the same address, so the step is kept from the
// router (capture runs before its listener) and the user is asked.
window.addEventListener('popstate', e => {
    if (skipNext) { skipNext = false; e.stopImmediatePropagation(); return; }
    const atGuardedPage = guardUrl !== null && location.href === guardUrl && !(e.state && e.state.historyGuard);
    if (!atGuardedPage) return;
    e.stopImmediatePropagation();
    if (prevent && !window.confirm(MESSAGE)) { pushGuard(); return; }
    prevent = false;
    guardUrl = null;
    history.back(); // carry on to where the user was going
}, true);

// Links inside the app (the router would follow them without unloading the page).
document.addEventListener('click', e => {
    if (!prevent || e.defaultPrevented || e.button !== 0 || e.ctrlKey || e.metaKey || e.shiftKey || e.altKey) return;
    const a = e.target.closest && e.target.closest('a[href]');
    if (!a || a.hasAttribute('download') || (a.target && a.target !== '_self')) return;
    const url = new URL(a.href, document.baseURI);
    if (url.origin !== location.origin || url.href === location.href || a.getAttribute('href').startsWith('#')) return;
    if (window.confirm(MESSAGE)) { prevent = false; return; }
    e.preventDefault();
    e.stopImmediatePropagation();
}, true);
