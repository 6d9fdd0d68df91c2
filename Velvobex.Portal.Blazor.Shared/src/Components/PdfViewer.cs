/*
 * Renders a fixed PDF viewer layout once and hands it to a browser-side script object through JS
 * interop. On the first render the outer div is captured and a .NET object reference is created.
 * Create then receives that reference, the Guid as a string, the div and the initial Url. Load,
 * BeginRender, Rendering, EndRender and Dispose pass only that Guid string plus their own
 * arguments, so they act on the instance that Create set up. Because ShouldRender returns false,
 * Blazor never touches this markup again, and every later change to it comes from the script.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;

namespace Velvobex.Portal.Blazor.Shared.Components;

/// <summary>
/// Hosts a script-driven PDF viewer. Blazor emits the markup once. After that the script instance
/// keyed by _id owns it, and the methods below only forward calls to that instance.
/// </summary>
public class PdfViewer : ComponentBase, IDisposable
{
    /// <summary>
    /// Holds the reference handed to Create so the script can reach this component. It stays null
    /// until the first OnAfterRenderAsync call gets past the firstRender check.
    /// </summary>
    DotNetObjectReference<PdfViewer> _this;
    /// <summary>
    /// This is the key for this instance on the script side. Every call after Create passes it as a
    /// string, so several viewers on a page can be addressed separately.
    /// </summary>
    readonly Guid _id = Guid.NewGuid();
    /// <summary>
    /// Filled by dependency injection before any lifecycle method runs. Every interop call in this
    /// class goes through it.
    /// </summary>
    [Inject] private IJSRuntime JsRuntime { get; set; }
    /// <summary>
    /// Stays at its default until the renderer applies the capture in BuildRenderTree. That happens
    /// before OnAfterRenderAsync, so the first-render Create call receives the real div.
    /// </summary>
    ElementReference _element { get; set; }

    string _url = null;
    /// <summary>
    /// Set by the parent. Whatever it holds at the first render, null included, is forwarded to
    /// Create unchanged, with no check on this side.
    /// </summary>
    [Parameter] public string Url { get; set; }

    /// <summary>
    /// Create runs only on the first render, because _element is set only once the outer div exists
    /// in the DOM. Url is read only here. Later changes to the parameter are not passed on, so use
    /// Load to show another document.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Awaiting the base version first keeps the lifecycle chain intact for any subclass. For
        // ComponentBase itself the call completes at once.
        await base.OnAfterRenderAsync(firstRender);
        // The renderer passes true only on the first call, and ShouldRender blocks any later
        // render, so the setup below runs once per component instance.
        if (firstRender)
        {
            // A new reference is made each time this branch runs, and the firstRender check limits
            // that to one.
            _this = DotNetObjectReference.Create(this);
            // The object reference lets the script call back into this component.
            await JsRuntime.InvokeVoidAsync("VelvobexPdfViewer.Create", _this, _id.ToString(), _element, Url);
        }
    }

    /// <summary>
    /// BeginRender, Rendering and EndRender pass progress through unchanged to the script instance
    /// for this _id.
    /// </summary>
    public async Task BeginRender()
    {
        // Sends the same string form of _id that Create received, the default hyphenated
        // 36-character Guid text, so the script can match the two.
        await JsRuntime.InvokeVoidAsync("VelvobexPdfViewer.BeginRender", _id.ToString());
    }

    public async Task Rendering(int progress)
    {
        // progress goes through as the int the caller passed. Nothing on this side checks its
        // range, so clamping or scaling is left to the caller or the script.
        await JsRuntime.InvokeVoidAsync("VelvobexPdfViewer.Rendering", _id.ToString(), progress);
    }

    public async Task EndRender()
    {
        // Like the other forwarders, this awaits the script call, so an error thrown by the script
        // surfaces here as a JSException.
        await JsRuntime.InvokeVoidAsync("VelvobexPdfViewer.EndRender", _id.ToString());
    }

    /// <summary>
    /// Loads a document into the existing script instance instead of creating a new one.
    /// </summary>
    public async Task Load(string url)
    {
        // The new url goes only to the script. The Url property keeps its first value, and since
        // ShouldRender is false no re-render follows.
        await JsRuntime.InvokeVoidAsync("VelvobexPdfViewer.Load", _id.ToString(), url);
    }

    /// <summary>
    /// Asks the script to tear down the instance for this _id.
    /// </summary>
    public void Dispose()
    {
        // Dispose is synchronous, so the returned task is not awaited, and the method returns
        // before the script side has finished.
        JsRuntime.InvokeVoidAsync("VelvobexPdfViewer.Dispose", _id.ToString());
    }

    /// <summary>
    /// Returning false means Blazor never renders again after the first pass. It never diffs over
    /// the classes, styles and text the script changes in this markup, and parameter changes cause
    /// no re-render.
    /// </summary>
    protected override bool ShouldRender() => false;

    /// <summary>
    /// Builds the viewer markup. Sequence numbers are constants, one per call site, ascending from
    /// 0 to 108. Keep each unique when adding frames. Nothing in this class reads the element ids
    /// used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The root element uses sequence numbers 0 to 3 for itself, its attributes and its
        // capture. It stays open until the final CloseElement.
        builder.OpenElement(0, "div");
        // Fixed id text. Only the captured reference reaches Create, not this id.
        builder.AddAttribute(1, "id", "pdfContainer");
        // Starts hidden. Since no later render happens, only the script can change this style.
        builder.AddAttribute(2, "style", "display: none");
        // Captured after the outer div's attributes, so _element refers to that div, which Create
        // receives.
        builder.AddElementReferenceCapture(3, (r) => _element = r);

        // outerContainer holds the sidebar, mainContainer and the overlay container. It closes
        // just before printContainer is added.
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "id", "outerContainer");
        // tabindex values are grouped by area: 2–4 sidebar, 11–15 left toolbar, 21–23 zoom, 31–36
        // right toolbar, 51–68 tools menu, 91–96 find bar. Tab order follows these numbers rather
        // than document order, so a new control should take a free number in its area's range.
        builder.AddMarkupContent(6, "<div id=\"sidebarContainer\"><div id=\"toolbarSidebar\"><div class=\"splitToolbarButton toggled\"><button id=\"viewThumbnail\" class=\"toolbarButton toggled\" title=\"Show Thumbnails\" tabindex=\"2\"><span>Thumbnails</span></button>\r\n                    <button id=\"viewOutline\" class=\"toolbarButton\" title=\"Show Document Outline (double-click to expand/collapse all items)\" tabindex=\"3\"><span>Document Outline</span></button>\r\n                    <button id=\"viewAttachments\" class=\"toolbarButton\" title=\"Show Attachments\" tabindex=\"4\"><span>Attachments</span></button></div></div>\r\n            <div id=\"sidebarContent\"><div id=\"thumbnailView\"></div>\r\n                <div id=\"outlineView\" class=\"hidden\"></div>\r\n                <div id=\"attachmentsView\" class=\"hidden\"></div></div>\r\n            <div id=\"sidebarResizer\" class=\"hidden\"></div></div>  \r\n\r\n        ");

        // mainContainer holds, in this order, the find bar, the tools menu, the toolbar, the
        // context menu, the document area and the error box.
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "id", "mainContainer");
        // Each AddMarkupContent frame is inserted as raw HTML, and the renderer does not diff
        // inside it. The find bar starts with class hidden, and its controls use tabindex 91 to
        // 96.
        builder.AddMarkupContent(9, "<div class=\"findbar hidden doorHanger\" id=\"findbar\"><div id=\"findbarInputContainer\"><input id=\"findInput\" class=\"toolbarField\" title=\"Find\" placeholder=\"Find in document…\" tabindex=\"91\">\r\n                    <div class=\"splitToolbarButton\"><button id=\"findPrevious\" class=\"toolbarButton findPrevious\" title=\"Find the previous occurrence of the phrase\" tabindex=\"92\"><span>Previous</span></button>\r\n                        <div class=\"splitToolbarButtonSeparator\"></div>\r\n                        <button id=\"findNext\" class=\"toolbarButton findNext\" title=\"Find the next occurrence of the phrase\" tabindex=\"93\"><span>Next</span></button></div></div>\r\n\r\n                <div id=\"findbarOptionsOneContainer\"><input type=\"checkbox\" id=\"findHighlightAll\" class=\"toolbarField\" tabindex=\"94\">\r\n                    <label for=\"findHighlightAll\" class=\"toolbarLabel\">Highlight all</label>\r\n                    <input type=\"checkbox\" id=\"findMatchCase\" class=\"toolbarField\" tabindex=\"95\">\r\n                    <label for=\"findMatchCase\" class=\"toolbarLabel\">Match case</label></div>\r\n                <div id=\"findbarOptionsTwoContainer\"><input type=\"checkbox\" id=\"findEntireWord\" class=\"toolbarField\" tabindex=\"96\">\r\n                    <label for=\"findEntireWord\" class=\"toolbarLabel\">Whole words</label>\r\n                    <span id=\"findResultsCount\" class=\"toolbarLabel hidden\"></span></div>\r\n\r\n                <div id=\"findbarMessageContainer\"><span id=\"findMsg\" class=\"toolbarLabel\"></span></div></div>  \r\n\r\n            ");
        // Commands also present in the main toolbar carry a visible…View class here and the
        // matching hidden…View class there, for example secondaryDownload and download.
        builder.AddMarkupContent(10, "<div id=\"secondaryToolbar\" class=\"secondaryToolbar hidden doorHangerRight\"><div id=\"secondaryToolbarButtonContainer\"><button id=\"secondaryPresentationMode\" class=\"secondaryToolbarButton presentationMode visibleLargeView\" title=\"Switch to Presentation Mode\" tabindex=\"51\"><span>Presentation Mode</span></button>\r\n\r\n                    <button id=\"secondaryOpenFile\" class=\"secondaryToolbarButton openFile visibleLargeView\" title=\"Open File\" tabindex=\"52\" style=\"display:none\"><span>Open</span></button>\r\n\r\n                    <button id=\"secondaryPrint\" class=\"secondaryToolbarButton print visibleMediumView\" title=\"Print\" tabindex=\"53\" style=\"display:none\"><span>Print</span></button>\r\n\r\n                    <button id=\"secondaryDownload\" class=\"secondaryToolbarButton download visibleMediumView\" title=\"Download\" tabindex=\"54\"><span>Download</span></button>\r\n\r\n                    <a href=\"#\" id=\"secondaryViewBookmark\" class=\"secondaryToolbarButton bookmark visibleSmallView\" title=\"Current view (copy or open in new window)\" tabindex=\"55\" style=\"display:none\"><span>Current View</span></a>\r\n\r\n                    <div class=\"horizontalToolbarSeparator visibleLargeView\"></div>\r\n\r\n                    <button id=\"firstPage\" class=\"secondaryToolbarButton firstPage\" title=\"Go to First Page\" tabindex=\"56\"><span>Go to First Page</span></button>\r\n                    <button id=\"lastPage\" class=\"secondaryToolbarButton lastPage\" title=\"Go to Last Page\" tabindex=\"57\"><span>Go to Last Page</span></button>\r\n\r\n                    <div class=\"horizontalToolbarSeparator\"></div>\r\n\r\n                    <button id=\"pageRotateCw\" class=\"secondaryToolbarButton rotateCw\" title=\"Rotate Clockwise\" tabindex=\"58\"><span>Rotate Clockwise</span></button>\r\n                    <button id=\"pageRotateCcw\" class=\"secondaryToolbarButton rotateCcw\" title=\"Rotate Counterclockwise\" tabindex=\"59\"><span>Rotate Counterclockwise</span></button>\r\n\r\n                    <div class=\"horizontalToolbarSeparator\"></div>\r\n\r\n                    <button id=\"cursorSelectTool\" class=\"secondaryToolbarButton selectTool toggled\" title=\"Enable Text Selection Tool\" tabindex=\"60\"><span>Text Selection Tool</span></button>\r\n                    <button id=\"cursorHandTool\" class=\"secondaryToolbarButton handTool\" title=\"Enable Hand Tool\" tabindex=\"61\"><span>Hand Tool</span></button>\r\n\r\n                    <div class=\"horizontalToolbarSeparator\"></div>\r\n\r\n                    <button id=\"scrollVertical\" class=\"secondaryToolbarButton scrollModeButtons scrollVertical toggled\" title=\"Use Vertical Scrolling\" tabindex=\"62\"><span>Vertical Scrolling</span></button>\r\n                    <button id=\"scrollHorizontal\" class=\"secondaryToolbarButton scrollModeButtons scrollHorizontal\" title=\"Use Horizontal Scrolling\" tabindex=\"63\"><span>Horizontal Scrolling</span></button>\r\n                    <button id=\"scrollWrapped\" class=\"secondaryToolbarButton scrollModeButtons scrollWrapped\" title=\"Use Wrapped Scrolling\" tabindex=\"64\"><span>Wrapped Scrolling</span></button>\r\n\r\n                    <div class=\"horizontalToolbarSeparator scrollModeButtons\"></div>\r\n\r\n                    <button id=\"spreadNone\" class=\"secondaryToolbarButton spreadModeButtons spreadNone toggled\" title=\"Do not join page spreads\" tabindex=\"65\"><span>No Spreads</span></button>\r\n                    <button id=\"spreadOdd\" class=\"secondaryToolbarButton spreadModeButtons spreadOdd\" title=\"Join page spreads starting with odd-numbered pages\" tabindex=\"66\"><span>Odd Spreads</span></button>\r\n                    <button id=\"spreadEven\" class=\"secondaryToolbarButton spreadModeButtons spreadEven\" title=\"Join page spreads starting with even-numbered pages\" tabindex=\"67\"><span>Even Spreads</span></button>\r\n\r\n                    <div class=\"horizontalToolbarSeparator spreadModeButtons\"></div>\r\n\r\n                    <button id=\"documentProperties\" class=\"secondaryToolbarButton documentProperties\" title=\"Document Properties…\" tabindex=\"68\"><span>Document Properties…</span></button></div></div>  \r\n\r\n            ");

        // The toolbar, toolbarContainer and toolbarViewer divs are opened as real frames so the
        // zoom select can sit inside them. They close in reverse order around the loadingBar
        // frame.
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "toolbar");
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "id", "toolbarContainer");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "id", "toolbarViewer");
        // Left toolbar area. The page number input starts at value 1 with min 1, and numPages
        // starts with no text.
        builder.AddMarkupContent(17, "<div id=\"toolbarViewerLeft\"><button id=\"sidebarToggle\" class=\"toolbarButton\" title=\"Toggle Sidebar\" tabindex=\"11\"><span>Toggle Sidebar</span></button>\r\n                            <div class=\"toolbarButtonSpacer\"></div>\r\n                            <button id=\"viewFind\" class=\"toolbarButton\" title=\"Find in Document\" tabindex=\"12\"><span>Find</span></button>\r\n                            <div class=\"splitToolbarButton hiddenSmallView\"><button class=\"toolbarButton pageUp\" title=\"Previous Page\" id=\"previous\" tabindex=\"13\"><span>Previous</span></button>\r\n                                <div class=\"splitToolbarButtonSeparator\"></div>\r\n                                <button class=\"toolbarButton pageDown\" title=\"Next Page\" id=\"next\" tabindex=\"14\"><span>Next</span></button></div>\r\n                            <input type=\"number\" id=\"pageNumber\" class=\"toolbarField pageNumber\" title=\"Page\" value=\"1\" size=\"4\" min=\"1\" tabindex=\"15\" autocomplete=\"off\">\r\n                            <span id=\"numPages\" class=\"toolbarLabel\"></span></div>\r\n                        ");
        // openFile, print and viewBookmark carry an inline display:none here, as do their
        // secondary copies in the tools menu. secondaryToolbarToggle takes 36, the last number in
        // this area.
        builder.AddMarkupContent(18, "<div id=\"toolbarViewerRight\"><button id=\"presentationMode\" class=\"toolbarButton presentationMode hiddenLargeView\" title=\"Switch to Presentation Mode\" tabindex=\"31\"><span>Presentation Mode</span></button>\r\n\r\n                            <button id=\"openFile\" class=\"toolbarButton openFile hiddenLargeView\" title=\"Open File\" tabindex=\"32\" style=\"display:none\"><span>Open</span></button>\r\n\r\n                            <button id=\"print\" class=\"toolbarButton print hiddenMediumView\" title=\"Print\" tabindex=\"33\" style=\"display:none\"><span>Print</span></button>\r\n\r\n                            <button id=\"download\" class=\"toolbarButton download hiddenMediumView\" title=\"Download\" tabindex=\"34\"><span>Download</span></button>\r\n                            <a href=\"#\" id=\"viewBookmark\" class=\"toolbarButton bookmark hiddenSmallView\" title=\"Current view (copy or open in new window)\" tabindex=\"35\" style=\"display:none\"><span>Current View</span></a>\r\n\r\n                            <div class=\"verticalToolbarSeparator hiddenSmallView\"></div>\r\n\r\n                            <button id=\"secondaryToolbarToggle\" class=\"toolbarButton\" title=\"Tools\" tabindex=\"36\"><span>Tools</span></button></div>\r\n                        ");

        // toolbarViewerMiddle is built frame by frame. It mixes a markup frame for the zoom
        // buttons with element frames for the scale select.
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "id", "toolbarViewerMiddle");
        // Zoom Out and Zoom In take tabindex 21 and 22, which leaves 23 for the select that
        // follows.
        builder.AddMarkupContent(21, "<div class=\"splitToolbarButton\"><button id=\"zoomOut\" class=\"toolbarButton zoomOut\" title=\"Zoom Out\" tabindex=\"21\"><span>Zoom Out</span></button>\r\n                                <div class=\"splitToolbarButtonSeparator\"></div>\r\n                                <button id=\"zoomIn\" class=\"toolbarButton zoomIn\" title=\"Zoom In\" tabindex=\"22\"><span>Zoom In</span></button></div>\r\n                            ");

        // This span stays open around the select. It is the second of the four closes after the
        // last option.
        builder.OpenElement(22, "span");
        builder.AddAttribute(23, "id", "scaleSelectContainer");
        builder.AddAttribute(24, "class", "dropdownToolbarButton");
        // Numeric option values are scale factors, and each label is the factor times 100. For
        // example, 1.25 shows as 125% and 0.5 as 50%. "auto" is the initial selection.
        builder.OpenElement(25, "select");
        builder.AddAttribute(26, "id", "scaleSelect");
        builder.AddAttribute(27, "title", "Zoom");
        // The tabindex is passed as the string "23", in the same text form the markup frames use.
        builder.AddAttribute(28, "tabindex", "23");

        builder.OpenElement(29, "option");
        builder.AddAttribute(30, "id", "pageAutoOption");
        // The two-argument AddAttribute adds the attribute with a boolean true value, so each
        // option gets a title that is present but has an empty value.
        builder.AddAttribute(31, "title");
        builder.AddAttribute(32, "value", "auto");
        // Marks Automatic Zoom as the initial choice. No other option sets selected.
        builder.AddAttribute(33, "selected", "selected");
        builder.AddContent(34, "Automatic Zoom");
        // Each option is closed before its whitespace frame, so the whitespace sits between the
        // options inside the select, not inside any option.
        builder.CloseElement();
        // These markup frames hold only whitespace between the options.
        builder.AddMarkupContent(35, "\r\n                                    ");

        builder.OpenElement(36, "option");
        builder.AddAttribute(37, "id", "pageActualOption");
        builder.AddAttribute(38, "title");
        // page-actual, page-fit and page-width are text values, not factors, so not every value in
        // this select parses as a number.
        builder.AddAttribute(39, "value", "page-actual");
        builder.AddContent(40, "Actual Size");
        builder.CloseElement();
        builder.AddMarkupContent(41, "\r\n                                    ");

        builder.OpenElement(42, "option");
        builder.AddAttribute(43, "id", "pageFitOption");
        builder.AddAttribute(44, "title");
        builder.AddAttribute(45, "value", "page-fit");
        builder.AddContent(46, "Page Fit");
        builder.CloseElement();
        builder.AddMarkupContent(47, "\r\n                                    ");

        builder.OpenElement(48, "option");
        builder.AddAttribute(49, "id", "pageWidthOption");
        builder.AddAttribute(50, "title");
        builder.AddAttribute(51, "value", "page-width");
        builder.AddContent(52, "Page Width");
        builder.CloseElement();
        builder.AddMarkupContent(53, "\r\n                                    ");

        builder.OpenElement(54, "option");
        builder.AddAttribute(55, "id", "customScaleOption");
        builder.AddAttribute(56, "title");
        // Disabled and hidden, so the user cannot pick it from the list.
        builder.AddAttribute(57, "value", "custom");
        // disabled and hidden are given as string values, so they render with those texts as their
        // attribute values.
        builder.AddAttribute(58, "disabled", "disabled");
        // The custom option also has no label text, unlike every other option.
        builder.AddAttribute(59, "hidden", "true");
        builder.CloseElement();
        builder.AddMarkupContent(60, "\r\n                                    ");

        // The numeric options have no id, so they are told apart only by value. The list runs 0.5,
        // 0.75, 1, 1.25, 1.5, 2, 3 and 4.
        builder.OpenElement(61, "option");
        builder.AddAttribute(62, "title");
        builder.AddAttribute(63, "value", "0.5");
        builder.AddContent(64, "50%");
        builder.CloseElement();
        builder.AddMarkupContent(65, "\r\n                                    ");

        builder.OpenElement(66, "option");
        builder.AddAttribute(67, "title");
        builder.AddAttribute(68, "value", "0.75");
        builder.AddContent(69, "75%");
        builder.CloseElement();
        builder.AddMarkupContent(70, "\r\n                                    ");

        builder.OpenElement(71, "option");
        builder.AddAttribute(72, "title");
        builder.AddAttribute(73, "value", "1");
        builder.AddContent(74, "100%");
        builder.CloseElement();
        builder.AddMarkupContent(75, "\r\n                                    ");

        builder.OpenElement(76, "option");
        builder.AddAttribute(77, "title");
        builder.AddAttribute(78, "value", "1.25");
        builder.AddContent(79, "125%");
        builder.CloseElement();
        builder.AddMarkupContent(80, "\r\n                                    ");

        builder.OpenElement(81, "option");
        builder.AddAttribute(82, "title");
        builder.AddAttribute(83, "value", "1.5");
        builder.AddContent(84, "150%");
        builder.CloseElement();
        builder.AddMarkupContent(85, "\r\n                                    ");

        builder.OpenElement(86, "option");
        builder.AddAttribute(87, "title");
        builder.AddAttribute(88, "value", "2");
        builder.AddContent(89, "200%");
        builder.CloseElement();
        builder.AddMarkupContent(90, "\r\n                                    ");

        builder.OpenElement(91, "option");
        builder.AddAttribute(92, "title");
        builder.AddAttribute(93, "value", "3");
        builder.AddContent(94, "300%");
        builder.CloseElement();
        builder.AddMarkupContent(95, "\r\n                                    ");

        builder.OpenElement(96, "option");
        builder.AddAttribute(97, "title");
        builder.AddAttribute(98, "value", "4");
        builder.AddContent(99, "400%");
        // No whitespace frame follows the last option, so 99 is the last number used inside the
        // select.
        builder.CloseElement();

        // These four close, in order, the select, the scaleSelectContainer span,
        // toolbarViewerMiddle and toolbarViewer.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        // CloseElement takes no sequence number, so numbering resumes at 100. This whitespace sits
        // inside toolbarContainer, ahead of loadingBar.
        builder.AddMarkupContent(100, "\r\n                    ");
        // loadingBar sits inside toolbarContainer, after toolbarViewer.
        builder.AddMarkupContent(101, "<div id=\"loadingBar\"><div class=\"progress\"><div class=\"glimmer\"></div></div></div>");
        // Closes toolbarContainer, then the toolbar div.
        builder.CloseElement();
        builder.CloseElement();
        // Whitespace between the toolbar div and the context menu, inside mainContainer.
        builder.AddMarkupContent(102, "\r\n\r\n            ");
        // The context menu items repeat First Page, Last Page and both rotations from the tools
        // menu. They use their own ids with a context prefix.
        builder.AddMarkupContent(103, "<menu type=\"context\" id=\"viewerContextMenu\"><menuitem id=\"contextFirstPage\" label=\"First Page\"></menuitem>\r\n                <menuitem id=\"contextLastPage\" label=\"Last Page\"></menuitem>\r\n                <menuitem id=\"contextPageRotateCw\" label=\"Rotate Clockwise\"></menuitem>\r\n                <menuitem id=\"contextPageRotateCcw\" label=\"Rotate Counter-Clockwise\"></menuitem></menu>\r\n\r\n            ");
        // tabindex 0 puts the document area in tab order after every control with a positive
        // tabindex.
        builder.AddMarkupContent(104, "<div id=\"viewerContainer\" tabindex=\"0\"><div id=\"viewer\" class=\"pdfViewer\"></div></div>\r\n\r\n            ");
        // The wrapper, errorShowLess and the read-only errorMoreInfo textarea start with
        // hidden='true'. errorShowMore and errorClose carry no hidden attribute.
        builder.AddMarkupContent(105, "<div id=\"errorWrapper\" hidden='true'><div id=\"errorMessageLeft\"><span id=\"errorMessage\"></span>\r\n                    <button id=\"errorShowMore\">\r\n                        More Information\r\n                    </button>\r\n                    <button id=\"errorShowLess\" hidden='true'>\r\n                        Less Information\r\n                    </button></div>\r\n                <div id=\"errorMessageRight\"><button id=\"errorClose\">\r\n                        Close\r\n                    </button></div>\r\n                <div class=\"clearBoth\"></div>\r\n                <textarea id=\"errorMoreInfo\" hidden='true' readonly=\"readonly\"></textarea></div>");
        // Closes mainContainer. The overlays below are its siblings inside outerContainer.
        builder.CloseElement();
        // Whitespace inside outerContainer, between mainContainer and the overlays.
        builder.AddMarkupContent(106, " \r\n\r\n        ");
        // overlayContainer and its three dialogs all start with class hidden. The properties
        // fields show '-' as their initial text, and the print progress starts at 0 of 100 with
        // the text 0%.
        builder.AddMarkupContent(107, "<div id=\"overlayContainer\" class=\"hidden\"><div id=\"passwordOverlay\" class=\"container hidden\"><div class=\"dialog\"><div class=\"row\"><p id=\"passwordText\">Enter the password to open this PDF file:</p></div>\r\n                    <div class=\"row\"><input type=\"password\" id=\"password\" class=\"toolbarField\"></div>\r\n                    <div class=\"buttonRow\"><button id=\"passwordCancel\" class=\"overlayButton\"><span>Cancel</span></button>\r\n                        <button id=\"passwordSubmit\" class=\"overlayButton\"><span>OK</span></button></div></div></div>\r\n            <div id=\"documentPropertiesOverlay\" class=\"container hidden\"><div class=\"dialog\"><div class=\"row\"><span>File name:</span> <p id=\"fileNameField\">-</p></div>\r\n                    <div class=\"row\"><span>File size:</span> <p id=\"fileSizeField\">-</p></div>\r\n                    <div class=\"separator\"></div>\r\n                    <div class=\"row\"><span>Title:</span> <p id=\"titleField\">-</p></div>\r\n                    <div class=\"row\"><span>Author:</span> <p id=\"authorField\">-</p></div>\r\n                    <div class=\"row\"><span>Subject:</span> <p id=\"subjectField\">-</p></div>\r\n                    <div class=\"row\"><span>Keywords:</span> <p id=\"keywordsField\">-</p></div>\r\n                    <div class=\"row\"><span>Creation Date:</span> <p id=\"creationDateField\">-</p></div>\r\n                    <div class=\"row\"><span>Modification Date:</span> <p id=\"modificationDateField\">-</p></div>\r\n                    <div class=\"row\"><span>Creator:</span> <p id=\"creatorField\">-</p></div>\r\n                    <div class=\"separator\"></div>\r\n                    <div class=\"row\"><span>PDF Producer:</span> <p id=\"producerField\">-</p></div>\r\n                    <div class=\"row\"><span>PDF Version:</span> <p id=\"versionField\">-</p></div>\r\n                    <div class=\"row\"><span>Page Count:</span> <p id=\"pageCountField\">-</p></div>\r\n                    <div class=\"row\"><span>Page Size:</span> <p id=\"pageSizeField\">-</p></div>\r\n                    <div class=\"separator\"></div>\r\n                    <div class=\"row\"><span>Fast Web View:</span> <p id=\"linearizedField\">-</p></div>\r\n                    <div class=\"buttonRow\"><button id=\"documentPropertiesClose\" class=\"overlayButton\"><span>Close</span></button></div></div></div>\r\n            <div id=\"printServiceOverlay\" class=\"container hidden\"><div class=\"dialog\"><div class=\"row\"><span>Preparing document for printing…</span></div>\r\n                    <div class=\"row\"><progress value=\"0\" max=\"100\"></progress>\r\n                        <span class=\"relative-progress\">0%</span></div>\r\n                    <div class=\"buttonRow\"><button id=\"printCancel\" class=\"overlayButton\"><span>Cancel</span></button></div></div></div></div>");
        // Closes outerContainer. printContainer is a direct child of pdfContainer.
        builder.CloseElement();
        // One frame holds both the whitespace and the empty printContainer. 108 is the highest
        // sequence number used, so a new frame here would take 109.
        builder.AddMarkupContent(108, " \r\n    <div id=\"printContainer\"></div>");
        // Closes pdfContainer. Every OpenElement above must be matched by one CloseElement before
        // this point.
        builder.CloseElement();
    }
}
