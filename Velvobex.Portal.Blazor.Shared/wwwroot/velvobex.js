// velvobex.js: the portal's browser interop, the global functions the Blazor components call through IJSRuntime (plain DOM, no libraries).
(function () {
    'use strict';

    // ---- helpers -------------------------------------------------------------------------------

    /** Calls a [JSInvokable] .NET method; a reference already disposed on the .NET side only logs. */
    function call(ref, method, ...args) {
        if (!ref) return Promise.resolve();
        return ref.invokeMethodAsync(method, ...args).catch(e => console.debug('velvobex: ' + method, e));
    }

    /** Creates an element with properties (a `style` string sets cssText) and appends it to parent. */
    function h(tag, props, parent) {
        const e = document.createElement(tag);
        for (const [k, v] of Object.entries(props || {})) {
            if (k === 'style') e.style.cssText = v;
            else if (k in e) e[k] = v;
            else e.setAttribute(k, v);
        }
        if (parent) parent.appendChild(e);
        return e;
    }

    /** Resolves an app-relative address ("api/...") against the document base. */
    const appUrl = path => new URL(path, document.baseURI).href;
    const key = id => String(id);
    const isTrue = v => String(v).toLowerCase() === 'true';
    const clamp = (v, lo, hi) => Math.max(lo, Math.min(hi, v));
    const newGuid = () => (crypto.randomUUID ? crypto.randomUUID()
        : '10000000-1000-4000-8000-100000000000'.replace(/[018]/g, c => (c ^ crypto.getRandomValues(new Uint8Array(1))[0] & 15 >> c / 4).toString(16)));
    const SPINNER = '<i class="fad fa-spinner-third spinner fa-4x text-primary"></i>';

    /** Covers host with a wait overlay; returns the function that removes it again. */
    function overlay(host) {
        const whole = !host || host === document.body || host === document.documentElement;
        host = whole ? document.body : host;
        let restore = null;
        if (!whole && getComputedStyle(host).position === 'static') { restore = host.style.position; host.style.position = 'relative'; }
        const o = h('div', {
            className: 'blockUI blockOverlay', 'aria-busy': 'true',
            style: `position:${whole ? 'fixed' : 'absolute'};inset:0;z-index:1000;display:flex;align-items:center;` +
                'justify-content:center;background:rgba(255,255,255,.6);cursor:wait'
        }, host);
        o.innerHTML = SPINNER;
        return () => { o.remove(); if (restore !== null) host.style.position = restore; };
    }

    /** Shows a PDF in the browser's own viewer inside frame, reporting download progress to onProgress(0..100). */
    async function showPdf(frame, url, onProgress) {
        if (frame._blobUrl) { URL.revokeObjectURL(frame._blobUrl); frame._blobUrl = null; }
        try {
            const res = await fetch(url, { credentials: 'same-origin' });
            if (!res.ok) throw new Error(res.status + ' ' + res.statusText);
            const total = +res.headers.get('Content-Length') || 0;
            const chunks = [];
            let got = 0;
            const reader = res.body.getReader();
            for (;;) {
                const { done, value } = await reader.read();
                if (done) break;
                chunks.push(value); got += value.length;
                if (total && onProgress) onProgress(Math.round(got * 100 / total));
            }
            frame._blobUrl = URL.createObjectURL(new Blob(chunks, { type: 'application/pdf' }));
            frame.src = frame._blobUrl;
        } catch (e) {
            console.debug('velvobex: PDF fetch failed, handing the address to the frame', e);
            frame.src = url;
        }
    }

    // ---- Block: wait overlay over the parent of the component's hidden div --------------------

    const blocks = new Map();
    window.VelvobexBlock = {
        Create(ref, id, element) { blocks.set(key(id), { element: element || document.getElementById(key(id)), remove: null }); },
        Show(id) {
            const s = blocks.get(key(id)) || { element: document.getElementById(key(id)) };
            blocks.set(key(id), s);
            if (!s.remove) s.remove = overlay(s.element && s.element.parentElement);
        },
        Hide(id) {
            const s = blocks.get(key(id));
            if (s && s.remove) { s.remove(); s.remove = null; }
        }
    };

    // ---- ModalDialog: Bootstrap-style modal shown and hidden by hand ---------------------------

    const dialogs = new Map();
    function closeDialog(id, element) {
        const s = dialogs.get(key(id)) || {};
        element = element || s.element;
        if (!element) return;
        element.classList.remove('show');
        element.style.display = 'none';
        element.removeAttribute('aria-modal');
        if (s.backdrop) s.backdrop.remove();
        if (s.cleanup) s.cleanup();
        s.backdrop = s.cleanup = null;
        if (![...dialogs.values()].some(d => d.backdrop)) document.body.classList.remove('modal-open');
    }
    window.VelvobexModalDialog = {
        Create(ref, id, element, show) {
            dialogs.set(key(id), { element });
            if (isTrue(show)) window.VelvobexModalDialog.Open(id, element, 'false');
        },
        Open(id, element, cancelOnClickBehind) {
            const s = dialogs.get(key(id)) || {};
            dialogs.set(key(id), s);
            s.element = element = element || s.element;
            if (!element || s.backdrop) return;
            const depth = [...dialogs.values()].filter(d => d.backdrop).length;
            s.backdrop = h('div', { className: 'modal-backdrop fade show', style: `z-index:${1040 + depth * 20}` }, document.body);
            element.style.zIndex = 1050 + depth * 20;
            element.style.display = 'block';
            element.setAttribute('role', 'dialog');
            element.setAttribute('aria-modal', 'true');
            element.classList.add('show');
            document.body.classList.add('modal-open');
            const cancel = isTrue(cancelOnClickBehind);
            const onDown = e => { if (cancel && e.target === element) closeDialog(id); };
            const onClick = e => { if (e.target.closest('[data-dismiss="modal"]')) closeDialog(id); };
            const onKey = e => { if (cancel && e.key === 'Escape') closeDialog(id); };
            element.addEventListener('mousedown', onDown);
            element.addEventListener('click', onClick);
            document.addEventListener('keydown', onKey);
            s.cleanup = () => {
                element.removeEventListener('mousedown', onDown);
                element.removeEventListener('click', onClick);
                document.removeEventListener('keydown', onKey);
            };
        },
        Close: closeDialog
    };

    // ---- ExternalFrame: reports the framed page's address and its navigations -----------------

    const frames = new Map();
    window.VelvobexExternalFrame = {
        Create(ref, id, iframe, prefix) {
            if (!iframe) return;
            const s = { iframe, last: null };
            const changing = () => iframe.dispatchEvent(new Event('change', { bubbles: true })); // raises the component's OnChange
            const report = url => {
                if (!url || url === s.last) return;
                s.last = url;
                call(ref, 'UrlChanged', url);
            };
            s.onLoad = () => {
                try { // same origin: read the address directly and watch for the next navigation
                    const w = iframe.contentWindow, loc = w.location;
                    if (loc.href === 'about:blank') return;
                    report(loc.pathname + loc.search + loc.hash);
                    w.addEventListener('pagehide', changing);
                } catch { /* another origin: the framed page reports through postMessage */ }
            };
            // A framed page on another origin may post "…url…" or {url} after navigating, and {navigating: true} before.
            s.onMessage = e => {
                if (e.source !== iframe.contentWindow) return;
                const d = typeof e.data === 'string' ? { url: e.data } : (e.data || {});
                if (d.navigating || d.type === 'navigating') changing();
                if (typeof d.url === 'string') { const u = new URL(d.url, iframe.src || document.baseURI); report(u.pathname + u.search + u.hash); }
            };
            iframe.addEventListener('load', s.onLoad);
            window.addEventListener('message', s.onMessage);
            frames.set(key(id), s);
        },
        Dispose(id) {
            const s = frames.get(key(id));
            if (!s) return;
            s.iframe.removeEventListener('load', s.onLoad);
            window.removeEventListener('message', s.onMessage);
            frames.delete(key(id));
        }
    };

    // ---- GridStack: widgets laid out on a 12-column CSS grid, moved and resized by pointer --------

    const COLS = 12, GAP = 10, NARROW = 768;
    const grids = new Map();
    const gridOf = id => {
        let g = grids.get(key(id));
        if (!g) grids.set(key(id), g = { id: key(id), items: new Map(), isStatic: true, el: null, narrow: false });
        return g;
    };
    const readItem = (el, it) => Object.assign(it || {}, {
        el,
        x: Math.max(0, parseInt(el.getAttribute('gs-x'), 10) || 0),
        y: Math.max(0, parseInt(el.getAttribute('gs-y'), 10) || 0),
        w: clamp(parseInt(el.getAttribute('gs-w'), 10) || COLS, 1, COLS),
        h: Math.max(1, parseInt(el.getAttribute('gs-h'), 10) || 1)
    });
    const overlaps = (a, b) => a.x < b.x + b.w && b.x < a.x + a.w && a.y < b.y + b.h && b.y < a.y + a.h;
    const rowHeight = g => parseFloat(getComputedStyle(g.el).getPropertyValue('--grid-row-height')) || 60;

    /** Registers unknown item elements, drops those gone from the page, then rewrites the grid's style rules. */
    function layoutGrid(g) {
        if (!g.el) return;
        for (const [wid, it] of g.items) if (!it.el.isConnected) { g.items.delete(wid); call(it.ref, 'VelvobexGridStack.OnDisposed'); }
        for (const el of g.el.querySelectorAll(':scope > .grid-stack-item[id]')) if (!g.items.has(el.id)) g.items.set(el.id, readItem(el));
        const sel = `[data-vgs="${g.id}"]`;
        const edit = !g.isStatic && !g.narrow;
        let css = `${sel}{display:grid;grid-template-columns:repeat(${g.narrow ? 1 : COLS},minmax(0,1fr));grid-auto-rows:${rowHeight(g)}px;gap:${GAP}px}` +
            `${sel}>.grid-stack-item{margin:0;min-width:0}${sel}>.grid-stack-item>.grid-stack-item-content{height:100%}`;
        if (edit) css += `${sel}>.grid-stack-item{position:relative;outline:1px dashed #adb5bd}` +
            `${sel}>.grid-stack-item::after{content:"";position:absolute;right:3px;bottom:3px;width:12px;height:12px;` +
            `border-right:3px solid #adb5bd;border-bottom:3px solid #adb5bd;cursor:se-resize}${sel} .card-header{cursor:move}`;
        for (const [wid, it] of g.items) {
            css += g.narrow
                ? `${sel}>[id="${wid}"]{grid-column:1/-1;grid-row:auto/span ${it.h};order:${it.y * COLS + it.x}}`
                : `${sel}>[id="${wid}"]{grid-column:${it.x + 1}/span ${it.w};grid-row:${it.y + 1}/span ${it.h}}`;
        }
        g.style.textContent = css;
    }

    /** Pushes items overlapping `moved` (and, in turn, each other) downwards. */
    function settle(g, moved) {
        const list = [...g.items.values()].sort((a, b) => (a === moved ? -1 : b === moved ? 1 : a.y - b.y || a.x - b.x));
        const placed = [];
        for (const it of list) {
            let hit;
            if (it !== moved) while ((hit = placed.find(p => overlaps(p, it)))) it.y = hit.y + hit.h;
            placed.push(it);
        }
    }

    function attachGrid(g, el) {
        if (!el || g.el === el) return;
        g.el = el;
        el.setAttribute('data-vgs', g.id);
        g.style = g.style || h('style', {}, document.head);
        g.resize = new ResizeObserver(() => {
            const narrow = el.clientWidth < NARROW;
            if (narrow !== g.narrow) { g.narrow = narrow; layoutGrid(g); }
        });
        g.resize.observe(el);
        g.mutations = new MutationObserver(records => {
            if (g.drag) return;
            for (const r of records) { const it = g.items.get(r.target.id); if (it) readItem(r.target, it); }
            layoutGrid(g);
        });
        g.mutations.observe(el, { subtree: true, attributes: true, attributeFilter: ['gs-x', 'gs-y', 'gs-w', 'gs-h'] });
        g.onDown = e => startGridDrag(g, e);
        el.addEventListener('pointerdown', g.onDown);
    }

    function startGridDrag(g, e) {
        if (g.isStatic || g.narrow || e.button !== 0) return;
        const itemEl = e.target.closest('.grid-stack-item');
        const it = itemEl && g.items.get(itemEl.id);
        if (!it || itemEl.parentElement !== g.el) return;
        const r = itemEl.getBoundingClientRect();
        const resize = e.clientX > r.right - 18 && e.clientY > r.bottom - 18;
        if (!resize && (!e.target.closest('.card-header') || e.target.closest('a,button,input,select,textarea'))) return;
        e.preventDefault();
        const start = new Map([...g.items].map(([k, v]) => [k, { x: v.x, y: v.y, w: v.w, h: v.h }]));
        const from = start.get(itemEl.id);
        const gr = g.el.getBoundingClientRect();
        const colW = (gr.width + GAP) / COLS, rowH = rowHeight(g) + GAP;
        g.drag = true;
        g.el.setPointerCapture(e.pointerId);
        const move = ev => {
            const dx = Math.round((ev.clientX - e.clientX) / colW), dy = Math.round((ev.clientY - e.clientY) / rowH);
            for (const [k, v] of start) Object.assign(g.items.get(k) || {}, v);
            if (resize) { it.w = clamp(from.w + dx, 1, COLS - from.x); it.h = Math.max(1, from.h + dy); }
            else { it.x = clamp(from.x + dx, 0, COLS - from.w); it.y = Math.max(0, from.y + dy); }
            settle(g, it);
            layoutGrid(g);
        };
        const up = () => {
            g.el.removeEventListener('pointermove', move);
            g.el.removeEventListener('pointerup', up);
            g.el.removeEventListener('pointercancel', up);
            for (const [k, v] of g.items) {
                const s = start.get(k);
                if (s && s.x === v.x && s.y === v.y && s.w === v.w && s.h === v.h) continue;
                v.el.setAttribute('gs-x', v.x); v.el.setAttribute('gs-y', v.y);
                v.el.setAttribute('gs-w', v.w); v.el.setAttribute('gs-h', v.h);
                call(v.ref, 'VelvobexGridStack.OnSizeChange', v.x, v.y, v.w, v.h);
            }
            g.drag = false;
        };
        g.el.addEventListener('pointermove', move);
        g.el.addEventListener('pointerup', up);
        g.el.addEventListener('pointercancel', up);
    }

    function disposeGrid(id) {
        const g = grids.get(key(id));
        if (!g) return;
        for (const it of g.items.values()) call(it.ref, 'VelvobexGridStack.OnDisposed');
        if (g.resize) g.resize.disconnect();
        if (g.mutations) g.mutations.disconnect();
        if (g.el) { g.el.removeEventListener('pointerdown', g.onDown); g.el.removeAttribute('data-vgs'); }
        if (g.style) g.style.remove();
        grids.delete(key(id));
    }

    window.VelvobexGridStack = {
        Create(ref, id, element, isStatic) {
            const g = gridOf(id);
            g.ref = ref;
            g.isStatic = isTrue(isStatic);
            attachGrid(g, element);
            layoutGrid(g);
        },
        Static(id, isStatic) {
            const g = gridOf(id);
            g.isStatic = isTrue(isStatic);
            layoutGrid(g);
        },
        MakeWidget(id, widgetId, widgetRef, makeWidget, element) {
            if (!element) return;
            const g = gridOf(id);
            if (!g.el) attachGrid(g, element.closest('.grid-stack') || element.parentElement);
            const placed = (g.items.get(key(widgetId)) || {}).ref;
            const it = readItem(element, g.items.get(key(widgetId)));
            it.ref = widgetRef;
            g.items.set(key(widgetId), it);
            // A widget joining the grid on top of another goes below the others (gridstack's
            // auto-position); its widget is told, so the place is kept when the page is saved.
            const others = [...g.items.values()].filter(o => o !== it);
            if (!placed && others.some(o => overlaps(o, it))) {
                it.y = Math.max(...others.map(o => o.y + o.h));
                element.setAttribute('gs-y', it.y);
                call(widgetRef, 'VelvobexGridStack.OnSizeChange', it.x, it.y, it.w, it.h);
            }
            if (makeWidget) layoutGrid(g);
        },
        RemoveWidget(id, widgetId) {
            const g = grids.get(key(id));
            if (!g) return;
            const it = g.items.get(key(widgetId));
            g.items.delete(key(widgetId));
            if (it) call(it.ref, 'VelvobexGridStack.OnDisposed');
            layoutGrid(g);
        },
        /** After the widget list changed: forget widgets no longer on the page, keep the rest. */
        CleanUp(id) {
            const g = grids.get(key(id));
            if (!g) return;
            for (const it of g.items.values()) if (it.el.isConnected) readItem(it.el, it);
            layoutGrid(g);
        },
        Dispose: id => disposeGrid(id)
    };

    // ---- QueryGrid: modifier keys, pointer leaving, load overlay, header kept in step with the body --

    const queryGrids = new Map();
    window.VelvobexQueryGrid = {
        Create(ref, id, element) {
            const s = { ref, element, held: new Set(), unblock: null };
            const isMod = k => k === 'Control' || k === 'Shift';
            s.down = e => { if (isMod(e.key) && !s.held.has(e.key)) { s.held.add(e.key); call(ref, 'OnKeyDown', e.key); } };
            s.up = e => { if (isMod(e.key)) { s.held.delete(e.key); call(ref, 'OnKeyUp', e.key); } };
            s.blur = () => { for (const k of s.held) call(ref, 'OnKeyUp', k); s.held.clear(); };
            s.leave = () => call(ref, 'OnMouseLeave');
            s.enter = () => { for (const k of s.held) call(ref, 'OnKeyDown', k); };
            document.addEventListener('keydown', s.down);
            document.addEventListener('keyup', s.up);
            window.addEventListener('blur', s.blur);
            if (element) { element.addEventListener('mouseleave', s.leave); element.addEventListener('mouseenter', s.enter); }
            queryGrids.set(key(id), s);
        },
        AfterLoad(id) {
            const s = queryGrids.get(key(id));
            if (!s || !s.element) return;
            const head = s.element.querySelector('.dataTables_scrollHead');
            const body = s.element.querySelector('.dataTables_scrollBody, .dataTables_scrollBody_nopager');
            // The grid's body sits inside its head: clipping the head would clip the rows' menus.
            if (!head || !body || head.contains(body)) return;
            head.style.overflow = 'hidden';
            head.style.paddingRight = (body.offsetWidth - body.clientWidth) + 'px'; // room for the body's scrollbar
            if (s.body !== body) {
                if (s.body) s.body.removeEventListener('scroll', s.sync);
                s.sync = () => { head.scrollLeft = body.scrollLeft; };
                body.addEventListener('scroll', s.sync);
                s.body = body;
            }
            s.sync();
        },
        StartLoad(id) {
            const s = queryGrids.get(key(id));
            if (s && s.element && !s.unblock) s.unblock = overlay(s.element);
        },
        FinishedLoad(id) {
            const s = queryGrids.get(key(id));
            if (s && s.unblock) { s.unblock(); s.unblock = null; }
        },
        Dispose(id) {
            const s = queryGrids.get(key(id));
            if (!s) return;
            document.removeEventListener('keydown', s.down);
            document.removeEventListener('keyup', s.up);
            window.removeEventListener('blur', s.blur);
            if (s.element) { s.element.removeEventListener('mouseleave', s.leave); s.element.removeEventListener('mouseenter', s.enter); }
            if (s.body) s.body.removeEventListener('scroll', s.sync);
            if (s.unblock) s.unblock();
            queryGrids.delete(key(id));
        }
    };

    // ---- InputDateRange: a pop-up with native date inputs, preset ranges, apply and clear --------

    const pick = (o, name) => (o ? (o[name] !== undefined ? o[name] : o[name.charAt(0).toLowerCase() + name.slice(1)]) : undefined);
    const pad = n => String(n).padStart(2, '0');
    /** Reads the dates the components send: "/Date(ms+zzzz)/" (ServiceStack.Text) or ISO 8601. */
    function parseDate(v) {
        if (v === null || v === undefined || v === '') return null;
        const m = /\/Date\((-?\d+)([+-]\d{4})?\)\//.exec(v);
        const d = m ? new Date(+m[1]) : new Date(v);
        return isNaN(d) ? null : d;
    }
    /** Formats with the .NET pattern the component parses back (e.g. "dd/MM/yyyy HH:mm"). */
    function formatDate(d, pattern) {
        if (!d) return '';
        const t = { yyyy: d.getFullYear(), yy: pad(d.getFullYear() % 100), MM: pad(d.getMonth() + 1), M: d.getMonth() + 1,
            dd: pad(d.getDate()), d: d.getDate(), HH: pad(d.getHours()), H: d.getHours(), hh: pad(d.getHours() % 12 || 12),
            h: d.getHours() % 12 || 12, mm: pad(d.getMinutes()), m: d.getMinutes(), ss: pad(d.getSeconds()), s: d.getSeconds(),
            tt: d.getHours() < 12 ? 'AM' : 'PM' };
        return (pattern || 'yyyy-MM-dd').replace(/yyyy|yy|MM|M|dd|d|HH|H|hh|h|mm|m|ss|s|tt/g, x => t[x]);
    }
    const toInput = (d, time) => (d ? `${d.getFullYear()}-${pad(d.getMonth() + 1)}-${pad(d.getDate())}` +
        (time ? `T${pad(d.getHours())}:${pad(d.getMinutes())}` : '') : '');
    function fromInput(v) {
        const m = /^(\d{4})-(\d{2})-(\d{2})(?:T(\d{2}):(\d{2}))?/.exec(v || '');
        return m ? new Date(+m[1], m[2] - 1, +m[3], +(m[4] || 0), +(m[5] || 0)) : null;
    }

    const dateRanges = new Map();
    function showDates(s) {
        const text = s.single ? formatDate(s.start, s.format) : (s.start || s.end ? formatDate(s.start, s.format) + ' - ' + formatDate(s.end, s.format) : '');
        if (s.element.tagName === 'INPUT') s.element.value = text;
        else { const span = s.element.querySelector('span'); if (span) span.textContent = text; }
        s.startInput.value = toInput(s.start, s.time);
        if (s.endInput) s.endInput.value = toInput(s.end, s.time);
    }
    function closeDates(s) {
        s.popup.style.display = 'none';
        document.removeEventListener('mousedown', s.outside, true);
        document.removeEventListener('keydown', s.escape);
    }
    function openDates(s) {
        if (s.popup.style.display === 'block') return;
        const r = s.element.getBoundingClientRect();
        s.popup.style.left = (r.left + window.scrollX) + 'px';
        s.popup.style.top = (r.bottom + window.scrollY + 2) + 'px';
        s.popup.style.display = 'block';
        document.addEventListener('mousedown', s.outside, true);
        document.addEventListener('keydown', s.escape);
    }
    function applyDates(s, start, end) {
        const bad = d => d && s.workingDaysOnly && (d.getDay() === 0 || d.getDay() === 6);
        const msg = !start ? 'Choose a date.' : bad(start) || bad(end) ? 'Choose a working day.'
            : !s.single && !end ? 'Choose an end date.' : !s.single && end < start ? 'The end date is before the start date.' : '';
        s.startInput.setCustomValidity(msg);
        if (msg) { s.startInput.reportValidity(); return; }
        s.start = start; s.end = s.single ? null : end;
        showDates(s);
        closeDates(s);
        call(s.ref, 'VelvobexInputDateRange.OnDateChange', formatDate(s.start, s.format), s.single ? '' : formatDate(s.end, s.format));
    }
    function clearDates(s) {
        s.start = s.end = null;
        showDates(s);
        closeDates(s);
        call(s.ref, 'VelvobexInputDateRange.OnClear');
    }

    window.VelvobexInputDateRange = {
        Create(ref, id, element, optionsJson, datesJson) {
            if (!element) return;
            const o = JSON.parse(optionsJson || '{}'), d = JSON.parse(datesJson || '{}');
            const s = {
                ref, element, single: !!pick(o, 'SingleDate'), time: !!pick(o, 'ShowTime'),
                workingDaysOnly: !!pick(o, 'WorkingDaysOnly'),
                format: pick(o, 'Format') || (pick(o, 'ShortDatePattern') || 'dd/MM/yyyy') + (pick(o, 'ShowTime') ? ' ' + (pick(o, 'ShortTimePattern') || 'HH:mm') : ''),
                start: parseDate(pick(d, 'StartDate')), end: parseDate(pick(d, 'EndDate'))
            };
            const type = s.time ? 'datetime-local' : 'date';
            s.popup = h('div', { className: 'dropdown-menu p-2', style: 'position:absolute;display:none;z-index:1070;min-width:16rem' }, document.body);
            const ranges = pick(o, 'Ranges') || [];
            if (!s.single && ranges.length) {
                const list = h('div', { className: 'd-flex flex-wrap mb-2' }, s.popup);
                for (const r of ranges) {
                    h('button', { type: 'button', className: 'btn btn-sm btn-light mr-1 mb-1', textContent: pick(r, 'Name') }, list)
                        .addEventListener('click', () => applyDates(s, parseDate(pick(r, 'StartDate')), parseDate(pick(r, 'EndDate'))));
                }
            }
            const field = label => { const l = h('label', { className: 'd-block mb-2', textContent: label }, s.popup); return h('input', { type, className: 'form-control' }, l); };
            s.startInput = field(s.single ? '' : 'From');
            s.endInput = s.single ? null : field('To');
            for (const input of [s.startInput, s.endInput].filter(Boolean)) {
                const min = parseDate(pick(d, 'MinDate')), max = parseDate(pick(d, 'MaxDate'));
                if (min) input.min = toInput(min, s.time);
                if (max) input.max = toInput(max, s.time);
                input.addEventListener('input', () => s.startInput.setCustomValidity(''));
            }
            const bar = h('div', { className: 'd-flex justify-content-end' }, s.popup);
            h('button', { type: 'button', className: 'btn btn-sm btn-light mr-1', textContent: 'Clear' }, bar).addEventListener('click', () => clearDates(s));
            h('button', { type: 'button', className: 'btn btn-sm btn-primary', textContent: 'Apply' }, bar)
                .addEventListener('click', () => applyDates(s, fromInput(s.startInput.value), s.endInput && fromInput(s.endInput.value)));
            if (s.single) s.startInput.addEventListener('change', () => { if (s.startInput.value) applyDates(s, fromInput(s.startInput.value), null); });
            s.outside = e => { if (!s.popup.contains(e.target) && !s.element.contains(e.target)) closeDates(s); };
            s.escape = e => { if (e.key === 'Escape') closeDates(s); };
            s.open = () => openDates(s);
            element.addEventListener('click', s.open);
            element.addEventListener('focus', s.open);
            if (element.tagName === 'INPUT') element.readOnly = true; // dates are picked in the pop-up
            dateRanges.set(key(id), s);
            showDates(s);
        },
        Clear(id) {
            const s = dateRanges.get(key(id));
            if (s) clearDates(s);
        },
        SetDates(id, datesJson) {
            const s = dateRanges.get(key(id));
            if (!s) return;
            const d = JSON.parse(datesJson || '{}');
            s.start = parseDate(pick(d, 'StartDate'));
            s.end = parseDate(pick(d, 'EndDate'));
            showDates(s);
        }
    };

    // ---- HTML editor on a contenteditable element (the C# still calls it CKEditorInterop) --------

    const editors = [];
    const refId = o => (o && typeof o === 'object' ? (o._id !== undefined ? o._id : o.serializeAsArg && o.serializeAsArg().__dotNetObject) : undefined);
    const sameKey = (a, b) => a === b || (refId(a) !== undefined && refId(a) === refId(b));
    const valueProp = Object.getOwnPropertyDescriptor(HTMLTextAreaElement.prototype, 'value');
    const TOOLS = [['bold', '<b>B</b>', 'Bold'], ['italic', '<i>I</i>', 'Italic'], ['underline', '<u>U</u>', 'Underline'],
        ['insertUnorderedList', '&bull;', 'Bulleted list'], ['insertOrderedList', '1.', 'Numbered list'],
        ['createLink', '&#128279;', 'Link'], ['removeFormat', '&times;', 'Clear formatting']];

    window.CKEditorInterop = {
        /** target: the textarea or its id; ref: the component implementing EditorDataChanged(string). */
        init(target, ref) {
            const area = typeof target === 'string' ? document.getElementById(target) : target;
            if (!area) return;
            const wrap = h('div', { className: 'html-editor border rounded' });
            const bar = h('div', { className: 'html-editor-toolbar btn-group btn-group-sm p-1 border-bottom w-100' }, wrap);
            const body = h('div', { className: 'html-editor-body p-2', contentEditable: 'true', style: 'min-height:10rem;outline:none;overflow:auto' }, wrap);
            body.innerHTML = valueProp.get.call(area);
            const changed = () => { valueProp.set.call(area, body.innerHTML); call(ref, 'EditorDataChanged', body.innerHTML); };
            for (const [cmd, label, title] of TOOLS) {
                h('button', { type: 'button', className: 'btn btn-light', innerHTML: label, title }, bar).addEventListener('mousedown', e => {
                    e.preventDefault(); // keep the selection in the editor
                    const arg = cmd === 'createLink' ? prompt('Link address') : null;
                    if (cmd === 'createLink' && !arg) return;
                    document.execCommand(cmd, false, arg);
                    changed();
                });
            }
            body.addEventListener('input', changed);
            // Values Blazor writes into the hidden textarea (a re-render, a form reset) reach the editor too.
            Object.defineProperty(area, 'value', {
                configurable: true,
                get: () => valueProp.get.call(area),
                set: v => { valueProp.set.call(area, v); if ((v || '') !== body.innerHTML) body.innerHTML = v || ''; }
            });
            area.style.display = 'none';
            area.after(wrap);
            editors.push({ key: target, ref, area, wrap });
        },
        /** key: the textarea id, the element, or the component reference given to init. */
        destroy(target) {
            const i = editors.findIndex(e => sameKey(e.key, target) || sameKey(e.ref, target) || e.area === target || e.area.id === target);
            if (i < 0) return;
            const e = editors.splice(i, 1)[0];
            delete e.area.value;
            e.area.style.display = '';
            e.wrap.remove();
        }
    };

    // ---- PdfViewer: the PDF in the browser's own viewer, with a progress bar ---------------------

    const pdfs = new Map();
    const pdfShow = s => { s.element.style.display = 'flex'; };
    const pdfProgress = (s, p) => { s.bar.style.visibility = 'visible'; s.fill.style.width = clamp(p, 0, 100) + '%'; };
    window.VelvobexPdfViewer = {
        Create(ref, id, element, url) {
            if (!element) return;
            element.style.cssText = 'display:none;flex-direction:column;width:100%;height:100%;min-height:75vh';
            for (const part of element.querySelectorAll(':scope > #outerContainer, :scope > #printContainer')) part.style.display = 'none';
            const bar = h('div', { className: 'progress', style: 'height:4px;visibility:hidden;border-radius:0' }, element);
            const s = { element, bar, fill: h('div', { className: 'progress-bar', role: 'progressbar', style: 'width:0%' }, bar),
                frame: h('iframe', { title: 'PDF document', style: 'flex:1 1 auto;width:100%;min-height:75vh;border:0' }, element) };
            pdfs.set(key(id), s);
            if (url) window.VelvobexPdfViewer.Load(id, url);
        },
        BeginRender(id) {
            const s = pdfs.get(key(id));
            if (!s) return;
            pdfShow(s);
            s.fill.classList.add('progress-bar-striped', 'progress-bar-animated');
            pdfProgress(s, 0);
        },
        Rendering(id, progress) {
            const s = pdfs.get(key(id));
            if (s) pdfProgress(s, +progress || 0);
        },
        EndRender(id) {
            const s = pdfs.get(key(id));
            if (!s) return;
            s.fill.classList.remove('progress-bar-striped', 'progress-bar-animated');
            s.bar.style.visibility = 'hidden';
        },
        async Load(id, url) {
            const s = pdfs.get(key(id));
            if (!s || !url) return;
            pdfShow(s);
            await showPdf(s.frame, url, p => pdfProgress(s, p));
            s.bar.style.visibility = 'hidden';
        },
        Dispose(id) {
            const s = pdfs.get(key(id));
            if (s && s.frame._blobUrl) URL.revokeObjectURL(s.frame._blobUrl);
            pdfs.delete(key(id));
        }
    };

    // ---- ReportViewer / ReportDesigner: stand-ins through the portal's own report API -----------

    async function api(method, path, body) {
        const res = await fetch(appUrl(path), {
            method, credentials: 'same-origin',
            headers: { Accept: 'application/json', ...(body ? { 'Content-Type': 'application/json' } : {}) },
            body: body ? JSON.stringify(body) : undefined
        });
        if (!res.ok) {
            let msg = res.status + ' ' + res.statusText;
            try { msg = (await res.json()).ResponseStatus.Message || msg; } catch { /* not a JSON error body */ }
            throw new Error(msg);
        }
        return res;
    }
    const errorBox = (host, e) => h('div', { className: 'alert alert-danger m-2', role: 'alert', textContent: String(e.message || e) }, host);

    const reportViewers = new Map();
    window.VelvobexReportViewer = {
        /** Renders the report as a PDF (waiting for it) and shows it in the browser's viewer; returns at once. */
        Create(ref, id, idNoDashes, element, reportId) {
            const host = document.getElementById(idNoDashes + 'Viewer') || element;
            if (!host) return;
            host.replaceChildren();
            const s = { host, frame: h('iframe', { title: 'Report', style: 'width:100%;height:100%;min-height:75vh;border:0' }) };
            reportViewers.set(key(id), s);
            if (!reportId) return;
            const unblock = overlay(host);
            const current = () => reportViewers.get(key(id)) === s;
            (async () => {
                const eventId = newGuid();
                await api('POST', 'api/Report/RenderReportRequest',
                    { Id: eventId, ReportId: reportId, Type: 'pdf', Parameters: location.search, WaitForRender: true });
                if (!current()) return;
                host.appendChild(s.frame);
                await showPdf(s.frame, appUrl('api/Report/GetRenderedReport/' + encodeURIComponent(eventId)));
            })().catch(e => { if (current()) errorBox(host, e); }).finally(unblock);
        },
        Reset(id) {
            const s = reportViewers.get(key(id));
            if (!s) return;
            if (s.frame._blobUrl) URL.revokeObjectURL(s.frame._blobUrl);
            s.host.replaceChildren();
            reportViewers.delete(key(id));
        }
    };

    const reportDesigners = new Map();
    async function loadDesign(s, reportId) {
        s.reportId = reportId;
        s.text.value = '';
        if (!reportId) return;
        try {
            let text = await (await api('GET', 'api/Report/GetReportJson/' + encodeURIComponent(reportId))).text();
            if (text.startsWith('"')) { try { text = JSON.parse(text); } catch { /* keep it raw */ } }
            s.text.value = text;
        } catch (e) {
            errorBox(s.host, e);
        }
    }
    window.VelvobexReportDesigner = {
        /** Shows the report definition in an editable text area; Save hands it to the component. */
        Create(ref, id, idNoDashes, element, reportId) {
            const host = document.getElementById(idNoDashes + '_MainPanel') || element;
            if (!host) return;
            host.replaceChildren();
            const bar = h('div', { className: 'd-flex justify-content-end mb-2' }, host);
            const text = h('textarea', { className: 'form-control text-monospace', spellcheck: false, style: 'width:100%;height:70vh', 'aria-label': 'Report definition' }, host);
            const s = { host, text };
            h('button', { type: 'button', className: 'btn btn-primary', textContent: 'Save' }, bar)
                .addEventListener('click', () => call(ref, 'ReportDesigner.OnSaving', text.value));
            reportDesigners.set(key(id), s);
            loadDesign(s, reportId);
        },
        Load(id, reportId) {
            const s = reportDesigners.get(key(id));
            if (s) loadDesign(s, reportId);
        },
        Dispose(id) {
            reportDesigners.delete(key(id));
        }
    };

    // ---- EventSource: server-sent events on api/event-stream?channel=... ---------------------------

    const streams = new Map();
    /** Splits "channel@cmd.Name {json}" (or "trigger.x …", "css.prop …", or bare JSON) and routes it. */
    function routeEvent(s, data) {
        let selector = '', json = data;
        const m = /^([^\s{["]+)\s([\s\S]*)$/.exec(data);
        if (m) { selector = m[1]; json = m[2]; } else if (!/^[{["]/.test(data)) { selector = data; json = ''; }
        selector = selector.slice(selector.indexOf('@') + 1);
        const dot = selector.indexOf('.');
        const op = dot < 0 ? 'cmd' : selector.slice(0, dot), target = dot < 0 ? selector : selector.slice(dot + 1);
        if (op === 'cmd' && /^on(Connect|Join|Leave|Update|Heartbeat)$/.test(target)) return; // stream housekeeping
        const method = op === 'trigger' ? 'VelvobexEventSource.OnTrigger' : op === 'css' ? 'VelvobexEventSource.OnCss' : 'VelvobexEventSource.OnMessage';
        call(s.ref, method, target, json);
    }
    function connectStream(s) {
        if (s.source) s.source.close();
        const u = new URL(s.url, document.baseURI);
        if (s.channels.size) u.searchParams.set(s.param, [...s.channels].join(','));
        const src = s.source = new window.EventSource(u.href);
        src.onopen = () => call(s.ref, 'VelvobexEventSource.OnConnected');
        src.onmessage = e => routeEvent(s, e.data);
        src.onerror = () => {
            if (s.source !== src) return;
            const closed = src.readyState === window.EventSource.CLOSED;
            call(s.ref, 'VelvobexEventSource.OnReconnect', closed ? 'The event stream closed; reconnecting.' : 'The event stream was interrupted; reconnecting.');
            if (closed) { clearTimeout(s.retry); s.retry = setTimeout(() => { if (streams.get(s.id) === s) connectStream(s); }, 5000); }
        };
    }
    const csv = text => String(text || '').split(',').map(c => c.trim()).filter(Boolean);
    window.VelvobexEventSource = {
        Create(ref, id, url) {
            window.VelvobexEventSource.Dispose(id);
            if (!url) return;
            const u = new URL(url, document.baseURI);
            const param = u.searchParams.has('channels') ? 'channels' : 'channel';
            const s = { id: key(id), ref, url, param, channels: new Set(csv(u.searchParams.get(param))) };
            streams.set(s.id, s);
            connectStream(s);
        },
        SubscribeToChannels(id, channels) {
            const s = streams.get(key(id));
            if (!s) return;
            csv(channels).forEach(c => s.channels.add(c));
            connectStream(s);
        },
        UnsubscribeFromChannels(id, channels) {
            const s = streams.get(key(id));
            if (!s) return;
            csv(channels).forEach(c => s.channels.delete(c));
            connectStream(s);
        },
        Dispose(id) {
            const s = streams.get(key(id));
            if (!s) return;
            clearTimeout(s.retry);
            if (s.source) s.source.close();
            streams.delete(key(id));
        }
    };

    // ---- Camera: live video through getUserMedia, photos handed over as blob URLs -------------------

    const cameras = new Map();
    function cameraDenied(s, message) {
        if (s.overlay) s.overlay.style.display = 'none';
        call(s.ref, 'CameraDenied', message);
    }
    function stopCamera(s) {
        if (s.stream) s.stream.getTracks().forEach(t => t.stop());
        s.stream = null;
    }
    async function startCamera(s) {
        stopCamera(s);
        try {
            const device = s.devices[s.index];
            const stream = await navigator.mediaDevices.getUserMedia({
                audio: false, video: device ? { deviceId: { exact: device.deviceId } } : { facingMode: 'environment' }
            });
            if (s.disposed) { stream.getTracks().forEach(t => t.stop()); return; }
            s.stream = stream;
            s.video.srcObject = stream;
            await s.video.play().catch(() => { /* autoplay attribute covers it */ });
            s.devices = (await navigator.mediaDevices.enumerateDevices()).filter(d => d.kind === 'videoinput');
            if (s.swap) s.swap.style.display = s.devices.length > 1 ? '' : 'none';
        } catch (e) {
            cameraDenied(s, e && e.name === 'NotFoundError' ? 'No camera was found.'
                : e && e.name === 'NotAllowedError' ? 'Access to the camera was denied.' : String((e && e.message) || e));
        }
    }
    function takePhoto(s) {
        const v = s.video;
        if (!s.stream || !v.videoWidth) return;
        const canvas = h('canvas', { width: v.videoWidth, height: v.videoHeight });
        canvas.getContext('2d').drawImage(v, 0, 0);
        if (s.flash) { s.flash.style.background = '#fff'; setTimeout(() => { s.flash.style.background = ''; }, 120); }
        canvas.toBlob(blob => { if (blob) call(s.ref, 'PhotoTaken', URL.createObjectURL(blob)); }, 'image/jpeg', 0.92);
    }
    window.VelvobexCamera = {
        Create(ref, id, element, overlaySel, videoSel, videoOverlaySel, takeSel, switchSel) {
            if (!element) return;
            const q = sel => (sel ? element.querySelector(sel) : null);
            const s = { ref, overlay: q(overlaySel), video: q(videoSel), flash: q(videoOverlaySel), take: q(takeSel), swap: q(switchSel),
                devices: [], index: -1, stream: null };
            cameras.set(key(id), s);
            if (!navigator.mediaDevices || !navigator.mediaDevices.getUserMedia || !s.video) {
                cameraDenied(s, 'No camera is available in this browser.');
                return;
            }
            s.onTake = () => takePhoto(s);
            s.onSwap = () => { if (s.devices.length > 1) { s.index = (s.index + 1) % s.devices.length; startCamera(s); } };
            s.onKey = e => { if (e.key === 'Escape' && s.stream) { stopCamera(s); call(ref, 'Cancelled'); } };
            if (s.take) s.take.addEventListener('click', s.onTake);
            if (s.swap) s.swap.addEventListener('click', s.onSwap);
            document.addEventListener('keydown', s.onKey);
            startCamera(s);
        },
        Dispose(id) {
            const s = cameras.get(key(id));
            if (!s) return;
            s.disposed = true;
            stopCamera(s);
            if (s.take) s.take.removeEventListener('click', s.onTake);
            if (s.swap) s.swap.removeEventListener('click', s.onSwap);
            document.removeEventListener('keydown', s.onKey);
            cameras.delete(key(id));
        }
    };

    // ---- VelvobexComponent: small element helpers used across the shared library and the app -------

    const blurHandlers = new WeakMap();
    const tracking = new Map();
    window.VelvobexComponent = {
        /** Drag-resizes the header cell thId from clientX; reports the new width to UpdateSize(int). */
        QueryGridColumnResize(columnRef, thId, clientX) {
            const th = document.getElementById(thId);
            if (!th) return;
            const table = th.closest('.query-grid');
            const index = th.cellIndex;
            const startWidth = th.getBoundingClientRect().width;
            let width = startWidth;
            const setWidth = w => {
                th.style.width = th.style.maxWidth = w + 'px';
                if (table) for (const row of table.querySelectorAll('.dataTables_scrollBody tbody tr, .dataTables_scrollBody_nopager tbody tr')) {
                    const cell = row.cells[index];
                    if (cell) cell.style.width = cell.style.maxWidth = w + 'px';
                }
            };
            const move = e => { width = Math.max(30, Math.round(startWidth + e.clientX - clientX)); setWidth(width); };
            const up = () => {
                document.removeEventListener('mousemove', move);
                document.removeEventListener('mouseup', up);
                document.body.style.cursor = document.body.style.userSelect = '';
                if (width !== Math.round(startWidth)) call(columnRef, 'UpdateSize', width);
            };
            document.body.style.cursor = 'col-resize';
            document.body.style.userSelect = 'none';
            document.addEventListener('mousemove', move);
            document.addEventListener('mouseup', up);
        },
        GetBounds(element) {
            const r = element ? element.getBoundingClientRect() : { x: 0, y: 0, width: 0, height: 0, top: 0, right: 0, bottom: 0, left: 0 };
            return { x: r.x, y: r.y, width: r.width, height: r.height, top: r.top, right: r.right, bottom: r.bottom, left: r.left,
                offsetTop: element ? element.offsetTop : 0, offsetLeft: element ? element.offsetLeft : 0 };
        },
        Scroll(element, position) { if (element) element.scrollTop = Math.max(0, +position || 0); },
        /** Calls OnJQueryBlur when element loses focus, once focus has settled on its new owner. */
        OnBlur(element, ref) {
            if (!element) return;
            const old = blurHandlers.get(element);
            if (old) element.removeEventListener('blur', old);
            const handler = () => setTimeout(() => call(ref, 'OnJQueryBlur'), 0);
            blurHandlers.set(element, handler);
            element.addEventListener('blur', handler);
        },
        Focus(element) { if (element) element.focus(); },
        HasFocus(element) { return !!element && !!document.activeElement && element.contains(document.activeElement); },
        /** Keeps follower just below-left of target (plus the offsets) and as wide, while both are on the page. */
        Track(target, follower, offsetX, offsetY) {
            if (!target || !follower) return;
            if (tracking.has(follower)) cancelAnimationFrame(tracking.get(follower));
            const step = () => {
                if (!target.isConnected || !follower.isConnected) { tracking.delete(follower); return; }
                const r = target.getBoundingClientRect();
                const p = follower.offsetParent;
                const base = p && p !== document.body && p !== document.documentElement
                    ? (b => ({ left: b.left + p.clientLeft - p.scrollLeft, top: b.top + p.clientTop - p.scrollTop }))(p.getBoundingClientRect())
                    : { left: -window.scrollX, top: -window.scrollY };
                follower.style.left = (r.left - base.left + (+offsetX || 0)) + 'px';
                follower.style.top = (r.top - base.top + (+offsetY || 0)) + 'px';
                follower.style.width = r.width + 'px';
                tracking.set(follower, requestAnimationFrame(step));
            };
            step();
        },
        AddClass(selector, cssClass) { forEach(selector, e => e.classList.add(...String(cssClass).split(/\s+/).filter(Boolean))); },
        RemoveClass(selector, cssClass) { forEach(selector, e => e.classList.remove(...String(cssClass).split(/\s+/).filter(Boolean))); },
        /** Re-fetches this site's style sheets (e.g. after the branding colours were saved). */
        ReloadCss() {
            for (const link of document.querySelectorAll('link[rel~="stylesheet"][href]')) {
                const u = new URL(link.href, document.baseURI);
                if (u.origin !== location.origin) continue;
                u.searchParams.set('reload', Date.now());
                link.href = u.href;
            }
        }
    };
    function forEach(selector, fn) {
        try { document.querySelectorAll(selector).forEach(fn); } catch (e) { console.debug('velvobex: bad selector ' + selector, e); }
    }

    // ---- DualListbox, image viewer ----------------------------------------------------------------

    window.VelvobexGetSelectedValues = select => (select ? Array.from(select.selectedOptions, o => o.value) : []);
    window.VelvobexClearSelectedValues = select => {
        if (select) for (const o of select.options) o.selected = false;
        return true;
    };

    const noContextMenu = new Set();
    window.PreventDefaultContextMenu = id => {
        if (!noContextMenu.size) document.addEventListener('contextmenu', e => {
            for (const i of noContextMenu) if (e.target.closest && e.target.closest(`[id="${i}"]`)) { e.preventDefault(); return; }
        });
        noContextMenu.add(key(id));
    };
    window.NavigateBack = () => history.back();

    // ---- App layout: sidebar toggles (NavHeader calls this after its first render) -----------------

    let sidebarWired = false;
    window._sidebarMainResize = () => {
        const fit = () => { if (window.innerWidth >= NARROW) document.body.classList.remove('sidebar-mobile-main'); };
        fit();
        if (sidebarWired) return;
        sidebarWired = true;
        window.addEventListener('resize', fit);
        document.addEventListener('click', e => {
            const t = e.target.closest && e.target.closest('.sidebar-main-toggle, .sidebar-mobile-main-toggle');
            if (!t) return;
            e.preventDefault();
            document.body.classList.toggle(t.classList.contains('sidebar-main-toggle') ? 'sidebar-xs' : 'sidebar-mobile-main');
        });
    };

    // ---- Markup fallbacks, used only while no jQuery / Bootstrap script is on the page ----------------

    // The select list markup has inline handlers "$(this).addClass(...)" / "$(this).removeClass(...)".
    if (!window.$) {
        window.$ = el => {
            const names = c => String(c).split(/\s+/).filter(Boolean);
            const api = { addClass: c => (el.classList.add(...names(c)), api), removeClass: c => (el.classList.remove(...names(c)), api) };
            return api;
        };
    }
    // data-toggle="dropdown" / "collapse" in the markup.
    document.addEventListener('click', e => {
        if (window.bootstrap || (window.jQuery && window.jQuery.fn && window.jQuery.fn.dropdown)) return;
        const t = e.target.closest && e.target.closest('[data-toggle="dropdown"], [data-toggle="collapse"]');
        for (const open of document.querySelectorAll('.dropdown-menu.show')) {
            if (open.classList.contains('keepOpen') && open.contains(e.target)) continue; // closes only on a click outside
            if (!t || !open.parentElement.contains(t)) { open.classList.remove('show'); open.parentElement.classList.remove('show'); }
        }
        if (!t) return;
        e.preventDefault();
        if (t.getAttribute('data-toggle') === 'collapse') {
            const sel = t.getAttribute('data-target') || t.getAttribute('href');
            forEach(sel, el => el.classList.toggle('show'));
            return;
        }
        const menu = t.parentElement.querySelector(':scope > .dropdown-menu') || t.nextElementSibling;
        if (!menu) return;
        const show = !menu.classList.contains('show');
        menu.classList.toggle('show', show);
        // As Bootstrap's positioning would, a menu that sticks out of the window opens on the other side.
        menu.style.left = menu.style.right = '';
        const r = menu.getBoundingClientRect();
        if (show && r.left < 0) { menu.style.left = '100%'; menu.style.right = 'auto'; }
        else if (show && r.right > window.innerWidth) { menu.style.left = 'auto'; menu.style.right = '0'; }
        t.parentElement.classList.toggle('show', show);
        t.setAttribute('aria-expanded', String(show));
    });
})();
