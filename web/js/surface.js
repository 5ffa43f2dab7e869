// Client functions the surface controls call from their startup scripts
// (ScriptManager.RegisterStartupScript) and from OnClientClick.

// Hides every Bootstrap modal and clears what a modal leaves behind: a partial postback can replace
// a modal's markup while it is open, so its backdrop and the body class would otherwise remain.
function CloseAllModals() {
    $('.modal').modal('hide');
    $('.modal-backdrop').remove();
    $('body').removeClass('modal-open').css('padding-right', '');
}

// Posts the page back with the given control as the event target. A control inside an UpdatePanel
// makes this a partial postback of that panel, which is how the controls refresh after a modal.
function forcePostBack(clientId) {
    __doPostBack(clientId, '');
}

// Shows the form tab at the zero-based index and, when a cookie name is given
// ('fsurfaceTabs' + surface name), remembers the index in that cookie.
function setCurrentTab(index, cookieName) {
    $('#fsurfaceTabs li:eq(' + index + ') a').tab('show');
    if (cookieName) {
        document.cookie = cookieName + '=' + index + '; path=/';
    }
}

// The form's tab list (data-cookie) comes with no tab showing, so that a postback does not fall back
// to the first: the tab shown last is kept in the cookie the list names (the cookie the wizard keeps
// too) and shown again after each full or partial page load, once the server's own tab script ran.
$(document).on('shown.bs.tab', 'ul[data-cookie] a', function () {
    document.cookie = $(this).closest('ul').data('cookie') + '=' + $(this).parent().index() + '; path=/';
});

function showKeptTabs() {
    $('ul[data-cookie]').each(function () {
        var kept = new RegExp('(?:^|; )' + $(this).data('cookie') + '=(\\d+)').exec(document.cookie);
        $(this).find('li:eq(' + (kept ? kept[1] : 0) + ') a').tab('show');
    });
}

$(function () {
    showKeptTabs();
    if (window.Sys && Sys.WebForms) {
        Sys.WebForms.PageRequestManager.getInstance().add_endRequest(showKeptTabs);
    }
});

// Validates one validator whatever the page's validation script is: .NET's defines
// ValidatorValidate; Mono's resolves each validator's evaluationfunction on load and shows the
// result with ValidatorSucceeded / ValidatorFailed.
function surfaceValidate(validator) {
    if (typeof ValidatorValidate === 'function') {
        ValidatorValidate(validator);
        return validator.isvalid !== false;
    }
    // Validators that arrive with a partial postback still name their function.
    var evaluate = typeof validator.evaluationfunction === 'string' ? window[validator.evaluationfunction] : validator.evaluationfunction;
    if (validator._enabled === false || typeof evaluate !== 'function') {
        return true;
    }
    var valid = evaluate.call(window, validator);
    validator._isvalid = valid;
    if (valid) {
        ValidatorSucceeded(validator);
    } else {
        ValidatorFailed(validator);
    }
    return valid;
}

// Used by the save buttons when every tab must be valid: each tab's fields carry their own
// validation group, so all validators are checked whatever their group. On failure the tab holding
// the first invalid field is shown and the postback is cancelled.
function ValidateSurfaceWizardTabs() {
    var validators = window.Page_Validators;
    if (!validators) {
        return true;
    }
    var firstInvalid = null;
    for (var i = 0; i < validators.length; i++) {
        if (!surfaceValidate(validators[i]) && firstInvalid === null) {
            firstInvalid = validators[i];
        }
    }
    if (firstInvalid === null) {
        return true;
    }
    var pane = $('#' + firstInvalid.controltovalidate).closest('.tab-pane');
    if (pane.length > 0) {
        $('a[href="#' + pane.attr('id') + '"]').tab('show');
    }
    return false;
}

// Attachment links (.palette-preview) open the #image-preview modal with their data-image,
// data-title and data-caption.
$(document).on('show.bs.modal', '#image-preview', function (e) {
    var link = $(e.relatedTarget);
    $(this).find('.modal-title').text(link.data('title') || '');
    $(this).find('img').attr('src', link.data('image') || '');
    $(this).find('.image-caption').text(link.data('caption') || '');
});
