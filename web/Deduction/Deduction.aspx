<%@ Page Language="C#" MasterPageFile="~/SaralTDS.master" Inherits="Deduction_Deduction" EnableEventValidation="false" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<asp:Content ID="cntHead" ContentPlaceHolderID="head" runat="server">
<script type="text/javascript">
// Client script of the deduction page. It sits in the page head so that the functions exist before
// the scripts the server registers at the top of the form (ConfirmEdit, ConfirmSelect, ConfirmDelete)
// run. Controls are found by their server ID through $c(), which adds the prefix that the naming
// containers (master page, content) give every client ID on this page.
var dedPrefix = '<%= hdnFormType.ClientID %>'.replace(/hdnFormType$/, '');

function $c(id) { return document.getElementById(dedPrefix + id); }
function val(id) { var e = $c(id); return e ? e.value : ''; }
function setVal(id, value) { var e = $c(id); if (e) e.value = value; }
function blank(id) { return val(id).replace(/^\s+|\s+$/g, '') === ''; }
function num(id) { var n = parseFloat(val(id).replace(/,/g, '')); return isNaN(n) ? 0 : n; }
function isChecked(id) { var e = $c(id); return !!(e && e.checked); }
function show(id, visible) { var e = $c(id); if (e) e.style.display = visible ? '' : 'none'; }
function fmt(n) { return String(Math.round(n * 100) / 100); }
function whenReady(fn) {
    if (document.readyState === 'loading') document.addEventListener('DOMContentLoaded', fn); else fn();
}
function isDate(text) {
    var m = /^(\d{1,2})\/(\d{1,2})\/(\d{4})$/.exec(text), d;
    if (!m) return false;
    d = new Date(+m[3], +m[2] - 1, +m[1]);
    return d.getFullYear() === +m[3] && d.getMonth() === +m[2] - 1 && d.getDate() === +m[1];
}
// A box the server renders disabled is not posted; a box this script fills is made read-only instead.
function postable(e) { if (e && e.disabled) { e.disabled = false; e.readOnly = true; } return e; }

// Tax in rupees: "HigherRupee" rounds up, "NearestRupee" to the nearest rupee, otherwise to paise.
function roundTax(x) {
    var paise = Math.round(x * 100) / 100, mode = val('hdnRoundOff');
    if (mode === 'HigherRupee') return Math.ceil(paise);
    if (mode === 'NearestRupee') return Math.round(paise);
    return paise;
}

// Posts the page back with this __EVENTARGUMENT, which Page_Load reads.
function postBack(argument) {
    whenReady(function () {
        if (typeof __doPostBack === 'function') { __doPostBack('', argument); return; }
        var form = document.forms[0];
        [['__EVENTTARGET', ''], ['__EVENTARGUMENT', argument]].forEach(function (pair) {
            var e = form.elements[pair[0]];
            if (!e) { e = document.createElement('input'); e.type = 'hidden'; e.name = pair[0]; form.appendChild(e); }
            e.value = pair[1];
        });
        form.submit();
    });
}
function ConfirmEdit() {
    whenReady(function () {
        if (confirm('This deduction is linked with an auto-generated challan.\nDo you want to save the changes?')) postBack('Edit');
    });
}
function ConfirmSelect() {
    whenReady(function () {
        if (confirm('This payment crosses the contract limit of the deductee and will be saved as two deductions.\nDo you want to continue?')) postBack('Select');
    });
}
function ConfirmDelete() {
    whenReady(function () {
        if (confirm('This deduction is linked with an auto-generated challan.\nDo you want to delete it?')) postBack('Delete');
    });
}
function GenerateCBSFile() {
    whenReady(function () {
        if (confirm('The CBS file for this date has already been generated.\nDo you want to generate it again?')) postBack('CBSFileGen');
    });
}

// Challan look-up. CallServer (registered by the server) answers through GetResult with
// "challanID|challanNo|challanDate(dd/MM/yyyy)|totalAmount", or an empty answer when no challan of
// the chosen quarter and section has that serial number. An optional fifth field "1" marks an
// auto-generated challan. The context says which form asked: 'PP' the part payment, else the deduction.
var challanAsked = {};
function challanBoxes(context) {
    return context === 'PP' ? ['txtPPChallanNo', 'txtPPChallanDate', 'txtPPChallanTotalAmount']
                            : ['txtChallanNo', 'txtChallanDate', 'txtTotalAmount'];
}
function FetchChallan(serial, context) {
    serial = String(serial || '').replace(/^\s+|\s+$/g, '');
    if (challanAsked[context] === serial) return;
    challanAsked[context] = serial;
    if (serial === '' || !/^\d+$/.test(serial)) {
        setVal('hdnChallanID', '-1');
        challanBoxes(context).forEach(function (id) { setVal(id, ''); });
        if (serial !== '') alert('Enter the challan serial number in digits.');
        return;
    }
    if (typeof CallServer === 'function') CallServer(serial, context);
}
function GetResult(result, context) {
    var parts = result ? String(result).split('|') : [], boxes = challanBoxes(context);
    if (parts.length < 4 || !(parseInt(parts[0], 10) > 0)) {
        setVal('hdnChallanID', '-1');
        boxes.forEach(function (id) { setVal(id, ''); });
        alert('No challan with this serial number was found for the selected quarter and section.');
        return;
    }
    setVal('hdnChallanID', parts[0]);
    for (var i = 0; i < 3; i++) setVal(boxes[i], parts[i + 1]);
    setVal('hdnIsAutoGenChallan', parts[4] === '1' ? '1' : '0');
    if (context !== 'PP') {
        setVal('hdnIsChallanModified', '1');
        setVal('hdnToBeUnlinked', '0');
    }
}
// Item picked in a challan serial list: the item's value is the serial number.
function ChallanSelected(sender, args) {
    var box = sender.get_element(), pp = $c('txtPPChallanSlNo');
    box.value = args.get_value();
    FetchChallan(box.value, pp && box.id === pp.id ? 'PP' : 'DED');
}
// Item picked in the deductee list: text "Name (serial)-PAN", value the deductee ID.
function DeducteeSelected(sender, args) {
    var text = args.get_text(), pan = text.length >= 10 ? text.substring(text.length - 10) : '';
    setVal('hdnDeducteeID', args.get_value());
    setVal('hdnPAN', pan);
    setVal('hdnIsValidPAN', /^(PANAPPLIED|PANNOTAVBL|PANINVALID)$/i.test(pan) ? '0' : '1');
}

// Income tax = amount x IT rate, surcharge = income tax x surcharge rate, cess = (income tax +
// surcharge) x cess rate, tax deducted = their sum. With typed (called while the user types an amount
// or a rate) the amounts are worked out from the rates, unless Edit is ticked, when they are typed by
// hand; an income tax with no rate (24Q) is typed too. Without typed (the calls the server registers)
// the amounts it loaded are kept and only their sum, the effective rate and the net payable follow.
function CalculateValues(typed) {
    var it = num('txtIncomeTaxAmount'), sur = num('txtSurchargeAmount'), cess = num('txtEduCessAmount');
    var rated = !!$c('txtITRate') && !blank('txtITRate'), rate, surRate;
    if (typed && !isChecked('chkEdit')) {
        if (rated) it = roundTax(num('txtAmountOfPayment') * num('txtITRate') / 100);
        sur = roundTax(it * num('txtSurchargeRate') / 100);
        cess = roundTax((it + sur) * num('txtEduCessRate') / 100);
        setVal('txtIncomeTaxAmount', it > 0 ? fmt(it) : '');
        setVal('txtSurchargeAmount', sur > 0 ? fmt(sur) : '');
        setVal('txtEduCessAmount', cess > 0 ? fmt(cess) : '');
    }
    if (typed || !blank('txtIncomeTaxAmount') || !blank('txtSurchargeAmount') || !blank('txtEduCessAmount'))
        setVal('txtTaxDeducted', it + sur + cess > 0 ? fmt(it + sur + cess) : '');
    if (rated) {
        rate = num('txtITRate');
        surRate = rate * num('txtSurchargeRate') / 100;
        setVal('txtTaxDeductedRate', fmt(rate + surRate + (rate + surRate) * num('txtEduCessRate') / 100));
    }
    if ($c('txtNetPayable') && !blank('txtExcludingTax'))
        setVal('txtNetPayable', fmt(num('txtExcludingTax') + num('txtServiceTax') - num('txtTaxDeducted')));
    ShowDate(typed);
}
// Mode 0 after each postback, mode 1 when Edit is clicked: with Edit ticked (and open to the user) the
// tax amounts can be typed, otherwise they are read-only and worked out from the rates.
function EnableDisableControls(mode) {
    var box = $c('chkEdit'), edit = !!(box && box.checked && !box.disabled), salary = val('hdnFormType') === 'Form24';
    var ids = salary ? ['txtEduCessAmount'] : ['txtIncomeTaxAmount', 'txtSurchargeAmount', 'txtEduCessAmount'];
    ids.forEach(function (id) { var e = postable($c(id)); if (e) e.readOnly = !edit; });
    if (mode === 1) CalculateValues(true);
}
// The tax deducted date goes with a deducted amount: with tax the date box is grey, without tax it is
// white; hdnSetColor carries the colour the server paints it with after a postback. With fill (the
// user typed an amount, a rate or the paid date) an empty date box with tax takes the paid date.
function ShowDate(fill) {
    var date = $c('txtTaxDedDate'), taxed = num('txtTaxDeducted') > 0, colour = taxed ? '#E5E5E5' : 'White';
    if (!date) return;
    if (fill && taxed && date.value === '' && !date.disabled) date.value = val('txtCreditedDate');
    date.style.backgroundColor = colour;
    setVal('hdnSetColor', colour);
}
// The certificate number is typed only for remark 1 (certificate u/s 197) and, for 24Q and 26Q,
// remark 2 (15G/15H); the Get UIN link is offered for 26Q with remark 2. When the user changes the
// remark, it is kept in hdnNonDedReason, which the server restores after a section change.
function SetNonDedReason(changed) {
    var reason = val('ddlNonDeductionReason'), form = val('hdnFormType'), cert = $c('txtCertNo');
    var needed = reason === '1' || (reason === '2' && (form === 'Form24' || form === 'Form26'));
    if (changed) setVal('hdnNonDedReason', reason);
    if (cert && !cert.disabled) cert.readOnly = !needed;
    show('tdGetUIN', reason === '2' && form === 'Form26');
}
// Mode 2 shows the second deduction of a payment split at the contract limit, mode 1 hides it.
function HideDisaplay(mode) {
    ['rowSecondDeduction', 'rowSecDedSurcharge', 'rowSecDedEduCess'].forEach(function (id) { show(id, mode === 2); });
}
// Runs after every load.
function DisplayControls() {
    HideDisaplay(val('hdnHasMultiplePayment') === '1' ? 2 : 1);
    TogglePANRefNo();
}
// Mode 1: this branch enters payments from branch input, so a chosen branch payment fixes the
// deductee and the name box is read-only; mode 3: ordinary entry.
function EnableDisable(mode) {
    var name = $c('txtName'), chosen = val('hdnReportPaymentID');
    if (name && !name.disabled) name.readOnly = mode === 1 && chosen !== '' && chosen !== '-1';
}
// Mode 2: a branch input entry, whose section comes with its BGL code, so the BGL code row replaces
// the section row; mode 1: the section row, and the BGL code row only when it has text.
function HideControls(mode) {
    var bgl = $c('lblBGLCode');
    show('rowSection', mode !== 2);
    show('rowBGLCode', mode === 2 || !!(bgl && bgl.innerHTML !== ''));
}
// After the part payment view: a deduction paid in parts takes its challans there, so the single
// challan boxes are locked.
function EnableDisablePP() {
    var parts = isChecked('chkPartPayment');
    ['ddlQuarter', 'txtChallanSlNo'].forEach(function (id) { var e = $c(id); if (e) e.disabled = parts; });
}
// Ticking Part Payment unlinks the single challan (Page_Load's "DeductionDetail"); unticking posts back
// so the server sets the Part Payment button again.
function PartPaymentClicked() {
    var box = $c('chkPartPayment');
    if (box.checked && val('hdnChallanID') !== '-1' &&
        !confirm('The challan linked with this deduction will be unlinked so that it can be paid in parts.\nDo you want to continue?')) {
        box.checked = false;
        return;
    }
    postBack(box.checked ? 'DeductionDetail' : '');
}

// Branch input. The rate of the payment: the concessional rate while the deductee is under the
// limit of its certificate, else the normal rate, at least 20 for an invalid PAN; nothing is
// deducted below the threshold unless tax is due from the first payment.
function applyBranchRate(rate) {
    var paid = num('hdnPreviousPaymentMade') + num('txtAmountOfPayment');
    var crossed = val('hdnMakeTDSFromFirstPayment') === '1' || val('hdnIsThresholdCrossed') === '1' || paid > num('hdnThresholdLimit');
    if (val('hdnIsValidPAN') === '0' && rate < 20) rate = 20;
    setVal('txtITRate', crossed ? fmt(rate) : '');
    CalculateValues(true);
}
function Calculate() {
    var paid = num('hdnPreviousPaymentMade') + num('txtAmountOfPayment');
    var concessional = val('hdnIsConTaxRateCrossed') !== '1' && num('hdnConTaxRate') > 0 && paid <= num('hdnConLimit');
    applyBranchRate(concessional ? num('hdnConTaxRate') : num('hdnTaxRate'));
}
// 194C: 1% for an individual or HUF (fourth letter of the PAN P or H), 2% for others.
function Calculate194CAmount() {
    var pan = val('hdnPAN') || val('txtName').slice(-10);
    applyBranchRate(/^...[PH]/i.test(pan) ? 1 : 2);
}
// Typing the amount of a branch input payment.
function CalculateTDS() {
    if ($c('txtExcludingTax') && !blank('txtAmountOfPayment')) setVal('txtExcludingTax', val('txtAmountOfPayment'));
    if (num('hdnTaxRate') > 0 || num('hdnConTaxRate') > 0) {
        if (val('hdnSectionID') === '8') Calculate194CAmount(); else Calculate();
    } else CalculateValues(true);
}

// Part payment: the amount typed is split over income tax, surcharge and cess in the proportions of
// the deduction being paid in parts (hdnIT, hdnSur, hdnEduCess of hdnTaxDeducted).
function CalculatePP() {
    var amount = num('txtPPAmountToCalculate'), whole = num('hdnTaxDeducted'), it = amount, sur = 0;
    if (whole > 0) {
        it = Math.round(amount * num('hdnIT') / whole * 100) / 100;
        sur = Math.round(amount * num('hdnSur') / whole * 100) / 100;
    }
    setVal('txtPPIncomeTax', fmt(it));
    setVal('txtPPSurcharge', fmt(sur));
    setVal('txtPPEduCess', fmt(amount - it - sur));
    TotalPP();
}
function TotalPP() {
    setVal('txtPPTotal', fmt(num('txtPPIncomeTax') + num('txtPPSurcharge') + num('txtPPEduCess')));
}
function NewPartPayment() {
    ['txtPPSlNo', 'txtPPAmountToCalculate', 'txtPPIncomeTax', 'txtPPSurcharge', 'txtPPEduCess', 'txtPPTotal',
     'txtPPChallanSlNo', 'txtPPChallanNo', 'txtPPChallanDate', 'txtPPChallanIncomeTax', 'txtPPChallanSurcharge',
     'txtPPChallanEduCess', 'txtPPChallanTotalAmount'].forEach(function (id) { setVal(id, ''); });
    ['hdnDeductionID', 'hdnChallanID', 'hdnLinkID'].forEach(function (id) { setVal(id, '-1'); });
    challanAsked.PP = '';
    return false;
}

// Search: the ticked sections as "194A,194C," in txtSection (the name before " - " in each label, which
// LoadDeductions sends to the search) and their IDs (each box's value) in hdnSectionIDs.
function SetSection() {
    var list = $c('chkSections'), boxes, label, names = '', ids = '';
    if (!list) return;
    boxes = list.getElementsByTagName('input');
    for (var i = 0; i < boxes.length; i++) {
        if (!boxes[i].checked) continue;
        label = boxes[i].parentNode.getElementsByTagName('label')[0];
        names += (label ? label.textContent.split(' - ')[0] : boxes[i].value) + ',';
        ids += boxes[i].value + ',';
    }
    setVal('txtSection', names);
    setVal('hdnSectionIDs', ids);
}
// The PAN reference box is used only with the "PAN Reference No." choice.
function TogglePANRefNo() {
    var e = $c('txtPANRefNo');
    if (e && $c('ddlSearchPAN')) e.disabled = val('ddlSearchPAN') !== '1';
}
function ShowSectionHelp() {
    var list = $c('ddlSection');
    alert(list && list.value !== '-1' ? list.options[list.selectedIndex].text : 'Select a section first.');
    return false;
}

// Daily payment report (type 1, Excel) and CBS transaction file (type 2) ask for their dates first.
function ShowReportDialog(type) {
    var label = $c('lblReport');
    setVal('hdnReportType', String(type));
    if (label) label.innerHTML = type === 2 ? 'CBS Transaction File' : 'Daily Payment Report';
    show('trTrans', type === 2);
    show('MaskedDiv1', true);
    show('verDiv', true);
    return false;
}
function HideReportDialog() {
    show('verDiv', false);
    show('MaskedDiv1', false);
    return false;
}
function CheckReportDate() {
    if (!isDate(val('txtDate'))) { alert('Enter the payment date as dd/MM/yyyy.'); return false; }
    if (val('hdnReportType') === '2' && !isDate(val('txtTransDate'))) { alert('Enter the transaction date as dd/MM/yyyy.'); return false; }
    HideReportDialog();
    return true;
}

function stop(message, id) {
    var e = $c(id);
    alert(message);
    if (e && e.focus) e.focus();
    return false;
}
// Checks before Save what the server converts without checking.
function ValidateSave() {
    var section = $c('ddlSection'), row = $c('rowSection');
    if (blank('txtName')) return stop('Enter the deductee name.', 'txtName');
    if (!(parseInt(val('hdnDeducteeID'), 10) > 0)) return stop('Pick the deductee from the list shown while typing the name.', 'txtName');
    if (section && (!row || row.style.display !== 'none') && section.value === '-1') return stop('Select the section.', 'ddlSection');
    if (isNaN(parseFloat(val('txtAmountOfPayment')))) return stop('Enter the amount of payment.', 'txtAmountOfPayment');
    if (!isDate(val('txtCreditedDate'))) return stop('Enter the paid/credited date as dd/MM/yyyy.', 'txtCreditedDate');
    if (!blank('txtTaxDedDate') && !isDate(val('txtTaxDedDate'))) return stop('Enter the tax deducted date as dd/MM/yyyy.', 'txtTaxDedDate');
    if (val('hdnFormType') === 'Form27E') {
        if (isNaN(parseFloat(val('txtTotalValueOfPurchase')))) return stop('Enter the total value of purchase.', 'txtTotalValueOfPurchase');
        if (!blank('txtCertDate') && !isDate(val('txtCertDate'))) return stop('Enter the certificate date as dd/MM/yyyy.', 'txtCertDate');
    }
    if ($c('ddlQuarter') && val('ddlQuarter') !== '-1' && isNaN(parseFloat(val('txtTotalAmount'))))
        return stop('Enter the serial number of a challan of the selected quarter.', 'txtChallanSlNo');
    return true;
}

whenReady(function () {
    ['txtIncomeTaxAmount', 'txtSurchargeAmount', 'txtEduCessAmount', 'txtTaxDeducted', 'txtTaxDeductedRate',
     'txtNetPayable', 'txtChallanNo', 'txtChallanDate', 'txtTotalAmount'].forEach(function (id) { postable($c(id)); });
    var part = $c('chkPartPayment'), section = $c('txtSection'), name = $c('txtName');
    if (part) part.onclick = PartPaymentClicked;
    if (section) section.readOnly = true;
    if (name) name.addEventListener('input', function () { setVal('hdnDeducteeID', '-1'); });
});
</script>
</asp:Content>
<asp:Content ID="cntMain" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
<asp:UpdatePanel ID="deductionUpdatePanel" runat="server">
<ContentTemplate>

<%-- Date dialog of the daily payment report and the CBS file (btnDailyReport, btnCBSFile). --%>
<div id="MaskedDiv1" runat="server" style="display:none;position:fixed;left:0;top:0;width:100%;height:100%;background:#000;opacity:0.3;z-index:900"></div>
<div id="verDiv" runat="server" style="display:none;position:fixed;left:30%;top:25%;background:#fff;border:1px solid #000;padding:1em;z-index:901">
    <table>
        <tr><td colspan="2"><asp:Label ID="lblReport" runat="server" Text="Daily Payment Report" /></td></tr>
        <tr><td>Payment Date (dd/MM/yyyy)</td><td><asp:TextBox ID="txtDate" runat="server" /></td></tr>
        <tr id="trTrans" runat="server"><td>Transaction Date (dd/MM/yyyy)</td><td><asp:TextBox ID="txtTransDate" runat="server" /></td></tr>
        <tr>
            <td colspan="2">
                <asp:Button ID="btnDailyReportPreview" runat="server" Text="Generate" OnClientClick="return CheckReportDate();" OnClick="btnDailyReportPreview_Click" />
                <asp:Button ID="btnVerClose" runat="server" Text="Close" OnClientClick="return HideReportDialog();" />
            </td>
        </tr>
    </table>
</div>

<asp:HiddenField ID="hdnIsDRAROVIO" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsVALLARA" runat="server" Value="0" />
<asp:HiddenField ID="hdnReportType" runat="server" Value="1" />
<asp:HiddenField ID="hdnCurrentPaymentMade" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsSuperAdmin" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsChildBranch" runat="server" Value="0" />
<asp:HiddenField ID="hdnEntryType" runat="server" Value="1" />
<asp:HiddenField ID="hdnNonDedReason" runat="server" Value="-1" />
<asp:HiddenField ID="hdnDedAmt" runat="server" Value="0" />
<asp:HiddenField ID="hdnIncludeAmt" runat="server" Value="0" />
<asp:HiddenField ID="hdnHasMultiplePayment" runat="server" Value="0" />
<asp:HiddenField ID="hdnExtraPaymentMade" runat="server" Value="0" />
<asp:HiddenField ID="hdnCurrentDate" runat="server" />
<asp:HiddenField ID="hdnPaymentMode" runat="server" Value="0" />
<asp:HiddenField ID="hdnMakeTDSFromFirstPayment" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsValid" runat="server" Value="0" />
<asp:HiddenField ID="hdnEnable" runat="server" Value="0" />
<asp:HiddenField ID="hdnFormType" runat="server" />
<asp:HiddenField ID="hdnLinkID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnQuarter" runat="server" />
<asp:HiddenField ID="hdnChallanID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnNonEmployeeCode" runat="server" />
<asp:HiddenField ID="hdnChallanCode" runat="server" />
<asp:HiddenField ID="selectedPageSize" runat="server" Value="10" />
<asp:HiddenField ID="hdnIsQuarterLocked" runat="server" Value="0" />
<asp:HiddenField ID="selectedPageIndex" runat="server" Value="1" />
<asp:HiddenField ID="hdnDeducteeID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnFinYear" runat="server" />
<asp:HiddenField ID="hdnIsValidPAN" runat="server" Value="-1" />
<asp:HiddenField ID="hdnIsTran" runat="server" />
<asp:HiddenField ID="hdnIsEReturnGenerated" runat="server" Value="N" />
<asp:HiddenField ID="hdnSetColor" runat="server" Value="White" />
<asp:HiddenField ID="hdnSearch" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsSearchActive" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsSearchParameterChanged" runat="server" Value="0" />
<asp:HiddenField ID="hdnSectionID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnIsPartPaymentActive" runat="server" Value="0" />
<asp:HiddenField ID="hdnPartPaymentID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnDeductionID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnIT" runat="server" />
<asp:HiddenField ID="hdnSur" runat="server" />
<asp:HiddenField ID="hdnEduCess" runat="server" />
<asp:HiddenField ID="hdnTaxDeducted" runat="server" />
<asp:HiddenField ID="hdnPaymentMade" runat="server" />
<asp:HiddenField ID="hdnToBeUnlinked" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsChallanModified" runat="server" Value="0" />
<asp:HiddenField ID="hdnRoundOff" runat="server" />
<asp:HiddenField ID="hdnIsInvolvedInPP" runat="server" Value="-1" />
<asp:HiddenField ID="hdnAllow92A92B" runat="server" Value="0" />
<asp:HiddenField ID="hdnDeductorStatus" runat="server" />
<asp:HiddenField ID="hdnThresholdLimit" runat="server" Value="0" />
<asp:HiddenField ID="hdnTaxRate" runat="server" Value="0" />
<asp:HiddenField ID="hdnConTaxRate" runat="server" Value="0" />
<asp:HiddenField ID="hdnConLimit" runat="server" Value="0" />
<asp:HiddenField ID="hdnPreviousPaymentMade" runat="server" Value="0" />
<asp:HiddenField ID="hdnReportPaymentID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnBGLCodeID" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsDeductionsIncluded" runat="server" Value="0" />
<asp:HiddenField ID="hdnTotalPaymentMade" runat="server" Value="0" />
<asp:HiddenField ID="hdnBranchInputPageIndex" runat="server" Value="1" />
<asp:HiddenField ID="hdnBranchInputPageSize" runat="server" Value="10" />
<asp:HiddenField ID="hdnTDSMade" runat="server" Value="0" />
<asp:HiddenField ID="hdnServiceTax" runat="server" Value="0" />
<asp:HiddenField ID="hdnExcludeST" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsThresholdCrossed" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsConTaxRateCrossed" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsPaymentDetails" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsPaymentSearchActive" runat="server" Value="0" />
<asp:HiddenField ID="hdnPaymentSearch" runat="server" Value="0" />
<asp:HiddenField ID="hdnSectionIDs" runat="server" />
<asp:HiddenField ID="hdnSelectedSectionID" runat="server" />
<asp:HiddenField ID="hdnIsCollapse" runat="server" Value="0" />
<asp:HiddenField ID="hdnCertDetailID" runat="server" Value="-1" />
<asp:HiddenField ID="hdnIsSecDeductionsIncluded" runat="server" Value="0" />
<asp:HiddenField ID="hdnITRate" runat="server" />
<asp:HiddenField ID="hdnPAN" runat="server" />
<asp:HiddenField ID="hdnIsSYNORO" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsFENNORIX" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsSBP" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsUBI" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsCBI" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsBranchAdmin" runat="server" Value="0" />
<asp:HiddenField ID="hdnIsAutoGenChallan" runat="server" Value="0" />
<asp:HiddenField ID="hdnAvlChallanAmt" runat="server" Value="0" />
<asp:HiddenField ID="hdnNewBranchIDAB" runat="server" Value="0" />
<asp:HiddenField ID="hdnChallanQuarter" runat="server" Value="0" />
<asp:HiddenField ID="hdnCustReferenceNo" runat="server" />

<asp:MultiView ID="mvDeduction" runat="server" ActiveViewIndex="0">

<%-- View 0: entry of one deduction, the search and the list. --%>
<asp:View ID="vwDeduction" runat="server" OnActivate="vwDeduction_Activate">
    <table>
        <tr><td>Deduction Serial No.</td><td><asp:TextBox ID="txtSerialNo" runat="server" ReadOnly="true" /></td></tr>
        <tr>
            <td>Deductee Name</td>
            <td>
                <asp:TextBox ID="txtName" runat="server" />
                <cc1:AutoCompleteExtender ID="autoCompleteExtender" runat="server" TargetControlID="txtName"
                    ServiceMethod="GetAllNonEmployeeBranch" MinimumPrefixLength="1" CompletionInterval="300"
                    CompletionSetCount="20" OnClientItemSelected="DeducteeSelected" />
            </td>
        </tr>
        <tr id="rowSection" runat="server">
            <td><asp:Label ID="lblSection" runat="server" Text="Section" /></td>
            <td>
                <asp:DropDownList ID="ddlSection" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlSection_SelectedIndexChanged" OnDataBound="ddlDetails_DataBound">
                    <asp:ListItem Text="Select" Value="-1" />
                </asp:DropDownList>
                <asp:Button ID="btnSectionHelp" runat="server" Text="?" ToolTip="Section description" OnClientClick="return ShowSectionHelp();" />
            </td>
        </tr>
        <tr id="rowBGLCode" runat="server">
            <td><asp:Label ID="lblBGLCodeDescription" runat="server" Text="BGL Code" /></td>
            <td><asp:Label ID="lblBGLCode" runat="server" /></td>
        </tr>
        <tr id="trAmtCashDrawn" runat="server" Visible="false">
            <td>Amount of Cash Drawn</td>
            <td><asp:TextBox ID="txtAmtCashDrawn" runat="server" /></td>
        </tr>
        <tr><td>Amount of Payment</td><td><asp:TextBox ID="txtAmountOfPayment" runat="server" onkeyup="CalculateValues(true);" /></td></tr>
        <tr id="rowForm27EDeductedDate" runat="server">
            <td>Total Value of Purchase</td>
            <td><asp:TextBox ID="txtTotalValueOfPurchase" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblpaidDate" runat="server" Text="Paid/Credited Date" /></td>
            <td><asp:TextBox ID="txtCreditedDate" runat="server" onchange="ShowDate(true);" /> (dd/MM/yyyy)</td>
        </tr>
        <tr>
            <td><asp:Label ID="lblIncomeTaxPercAndAmnt" runat="server" Text="Income Tax % / Amount" /></td>
            <td>
                <asp:TextBox ID="txtITRate" runat="server" onkeyup="CalculateValues(true);" />
                <asp:TextBox ID="txtIncomeTaxAmount" runat="server" onkeyup="CalculateValues(true);" />
            </td>
        </tr>
        <tr>
            <td>Surcharge % / Amount</td>
            <td>
                <asp:TextBox ID="txtSurchargeRate" runat="server" onkeyup="CalculateValues(true);" />
                <asp:TextBox ID="txtSurchargeAmount" runat="server" onkeyup="CalculateValues(true);" />
            </td>
        </tr>
        <tr>
            <td>Education Cess % / Amount</td>
            <td>
                <asp:TextBox ID="txtEduCessRate" runat="server" onkeyup="CalculateValues(true);" />
                <asp:TextBox ID="txtEduCessAmount" runat="server" onkeyup="CalculateValues(true);" />
            </td>
        </tr>
        <tr>
            <td><asp:Label ID="lblTaxDeducted" runat="server" Text="Tax Deducted" /></td>
            <td>
                <asp:CheckBox ID="chkEdit" runat="server" Text="Edit" />
                <asp:TextBox ID="txtTaxDeductedRate" runat="server" />
                <asp:TextBox ID="txtTaxDeducted" runat="server" />
            </td>
        </tr>
        <tr>
            <td colspan="2">
                <table id="rowNote" runat="server">
                    <tr><td><asp:Label ID="lblStaffPensionerNote" runat="server" Text="Note: deductions of a staff pensioner are entered at the staff branch." /></td></tr>
                </table>
            </td>
        </tr>
        <tr id="rowCreatedOn" runat="server">
            <td><asp:Label ID="Label12" runat="server" Text="Created On" /></td>
            <td><asp:Label ID="lblCreatedOn" runat="server" /></td>
        </tr>
        <tr id="rowSecondDeduction" runat="server">
            <td colspan="2">
                <table>
                    <tr><td>Beyond the contract limit: Payment Made</td><td><asp:TextBox ID="txtPaymentMade" runat="server" /></td></tr>
                    <tr>
                        <td>Income Tax % / Amount</td>
                        <td><asp:TextBox ID="txtRate" runat="server" /> <asp:TextBox ID="txtRateAmount" runat="server" /></td>
                    </tr>
                    <tr id="rowSecDedSurcharge" runat="server">
                        <td>Surcharge % / Amount</td>
                        <td><asp:TextBox ID="txtSecSurchargeRate" runat="server" /> <asp:TextBox ID="txtSecSurchargeAmount" runat="server" /></td>
                    </tr>
                    <tr id="rowSecDedEduCess" runat="server">
                        <td>Education Cess % / Amount</td>
                        <td><asp:TextBox ID="txtSecEduCessRate" runat="server" /> <asp:TextBox ID="txtSecEduCessAmount" runat="server" /></td>
                    </tr>
                    <tr>
                        <td><asp:Label ID="lblSecTaxDeducted" runat="server" Text="Tax Deducted" /></td>
                        <td>
                            <asp:CheckBox ID="chkSecEdit" runat="server" Text="Edit" />
                            <asp:TextBox ID="txtSecTaxDeductedRate" runat="server" />
                            <asp:TextBox ID="txtSecTaxDeducted" runat="server" />
                        </td>
                    </tr>
                    <tr><td>Net Payable</td><td><asp:TextBox ID="txtPayable" runat="server" /></td></tr>
                </table>
            </td>
        </tr>
        <tr>
            <td><asp:Label ID="lblDeductedDate" runat="server" Text="Tax Deducted Date" /></td>
            <td><asp:TextBox ID="txtTaxDedDate" runat="server" /> (dd/MM/yyyy)</td>
        </tr>
        <tr id="rowForm27ECertDate" runat="server">
            <td><asp:Label ID="lblCertDate" runat="server" Text="Certificate Date" /></td>
            <td><asp:TextBox ID="txtCertDate" runat="server" /></td>
        </tr>
        <tr><td></td><td><asp:CheckBox ID="chkBookEntry" runat="server" Text="Book Entry" /></td></tr>
        <tr>
            <td><asp:Label ID="lblNonDedReason" runat="server" Text="Remarks for Deduction" /></td>
            <td>
                <asp:DropDownList ID="ddlNonDeductionReason" runat="server" onchange="SetNonDedReason(true);" OnDataBound="ddlNonDeductionReason_DataBound">
                    <asp:ListItem Text="Select" Value="0" />
                </asp:DropDownList>
            </td>
        </tr>
        <tr id="tdGetUIN" runat="server">
            <td></td>
            <td><asp:LinkButton ID="lnkGetUIN" runat="server" Text="Get UIN" OnClick="lnkGetUIN_Click" /></td>
        </tr>
        <tr id="rowCertNo" runat="server">
            <td><asp:Label ID="Label17" runat="server" Text="Certificate No. / 15G-15H UIN" /></td>
            <td><asp:TextBox ID="txtCertNo" runat="server" /></td>
        </tr>
        <tr>
            <td><asp:Label ID="lblGrossingUpIndicator" runat="server" Text="Grossing Up" /></td>
            <td>
                <asp:DropDownList ID="ddlGrossingUpIndicator" runat="server">
                    <asp:ListItem Text="Yes" Value="True" />
                    <asp:ListItem Text="No" Value="False" Selected="True" />
                </asp:DropDownList>
            </td>
        </tr>
        <tr id="rowReferenceNo" runat="server">
            <td><asp:Label ID="lblReferenceNo" runat="server" Text="Reference No." /></td>
            <td><asp:TextBox ID="txtReferenceNo" runat="server" /></td>
        </tr>
    </table>

    <%-- Form 27EQ from 2017: the collectee's residence. --%>
    <asp:Panel ID="PnlResidentDetails" runat="server" Visible="false">
        <div id="Div1" runat="server">
            Collectee is a non-resident:
            <asp:DropDownList ID="ddlDedNonRes" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDedNonRes_SelectedIndexChanged">
                <asp:ListItem Text="No" Value="N" />
                <asp:ListItem Text="Yes" Value="Y" />
            </asp:DropDownList>
            Permanent establishment in India:
            <asp:DropDownList ID="ddlDedPerEstaIndia" runat="server">
                <asp:ListItem Text="Select" Value="0" />
                <asp:ListItem Text="Yes" Value="Y" />
                <asp:ListItem Text="No" Value="N" />
            </asp:DropDownList>
        </div>
    </asp:Panel>

    <%-- Form 27Q: details of the remittance; collapsed for the other forms. --%>
    <asp:Panel ID="pnlDetailsHead" runat="server">
        <asp:Image ID="ImgToggleDetails" runat="server" AlternateText="[+/-]" /> Remittance details
    </asp:Panel>
    <asp:Panel ID="pnlMoreDetails" runat="server">
        <div id="Div2" runat="server">
            <table>
                <tr>
                    <td>TDS rate as per</td>
                    <td>
                        <asp:DropDownList ID="ddlRateType" runat="server">
                            <asp:ListItem Text="Select" Value="-1" />
                            <asp:ListItem Text="Income Tax Act" Value="A" />
                            <asp:ListItem Text="DTAA" Value="B" />
                        </asp:DropDownList>
                    </td>
                </tr>
                <tr><td>Acknowledgement No. (15CA)</td><td><asp:TextBox ID="txtAckNo" runat="server" /></td></tr>
                <tr>
                    <td>Nature of Remittance</td>
                    <td>
                        <asp:DropDownList ID="ddlNatureofRemittance" runat="server" OnDataBound="ddlDetails_DataBound">
                            <asp:ListItem Text="Select" Value="-1" />
                        </asp:DropDownList>
                    </td>
                </tr>
                <tr>
                    <td>Country</td>
                    <td>
                        <asp:DropDownList ID="ddlCountries" runat="server" OnDataBound="ddlDetails_DataBound">
                            <asp:ListItem Text="Select" Value="-1" />
                        </asp:DropDownList>
                    </td>
                </tr>
                <tr><td>E-mail</td><td><asp:TextBox ID="txtEmailDed" runat="server" /></td></tr>
                <tr><td>Contact No.</td><td><asp:TextBox ID="txtContactNoDed" runat="server" /></td></tr>
                <tr><td>Address</td><td><asp:TextBox ID="txtAddressDed" runat="server" /></td></tr>
                <tr><td>Identification No.</td><td><asp:TextBox ID="txtIdentNumDed" runat="server" /></td></tr>
            </table>
        </div>
    </asp:Panel>
    <cc1:CollapsiblePanelExtender ID="pnlDetailsCollapsible" runat="server" TargetControlID="pnlMoreDetails"
        CollapseControlID="pnlDetailsHead" ExpandControlID="pnlDetailsHead" ImageControlID="ImgToggleDetails"
        CollapsedText="Show remittance details" ExpandedText="Hide remittance details" />

    <table>
        <tr id="divChallanDetail" runat="server">
            <td>
                <asp:Panel ID="pnlChallanHeader" runat="server">
                    <asp:Image ID="imgToggle" runat="server" AlternateText="[+/-]" /> Challan details
                </asp:Panel>
                <asp:Panel ID="pnlChallan" runat="server">
                    <div id="challanDiv" runat="server">
                        <table>
                            <tr>
                                <td><asp:CheckBox ID="chkPartPayment" runat="server" Text="Part Payment" /></td>
                                <td><asp:Button ID="btnPartPayment" runat="server" Text="Part Payment" OnClick="btnPartPayment_Click" /></td>
                            </tr>
                            <tr>
                                <td>Challan Quarter</td>
                                <td>
                                    <asp:DropDownList ID="ddlQuarter" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlQuarter_SelectedIndexChanged">
                                        <asp:ListItem Text="Select" Value="-1" />
                                    </asp:DropDownList>
                                </td>
                            </tr>
                            <tr>
                                <td>Challan Serial No.</td>
                                <td>
                                    <asp:TextBox ID="txtChallanSlNo" runat="server" onchange="FetchChallan(this.value, 'DED');" />
                                    <cc1:AutoCompleteExtender ID="challanSlNoAutoCompleteExtender" runat="server" TargetControlID="txtChallanSlNo"
                                        ServiceMethod="GetChallanSerialNumbers" MinimumPrefixLength="1" CompletionInterval="300"
                                        CompletionSetCount="20" OnClientItemSelected="ChallanSelected" />
                                </td>
                            </tr>
                            <tr><td>Bank Challan No.</td><td><asp:TextBox ID="txtChallanNo" runat="server" /></td></tr>
                            <tr><td>Challan Date</td><td><asp:TextBox ID="txtChallanDate" runat="server" /></td></tr>
                            <tr><td>Challan Amount</td><td><asp:TextBox ID="txtTotalAmount" runat="server" /></td></tr>
                        </table>
                    </div>
                </asp:Panel>
                <cc1:CollapsiblePanelExtender ID="pnlChallanCollapsible" runat="server" TargetControlID="pnlChallan"
                    CollapseControlID="pnlChallanHeader" ExpandControlID="pnlChallanHeader" ImageControlID="imgToggle"
                    CollapsedText="Show challan details" ExpandedText="Hide challan details" />
            </td>
        </tr>
    </table>

    <%-- Payment chosen from branch input. --%>
    <div id="divBranchInput" runat="server">
        <table>
            <tr><td>Account No.</td><td><asp:TextBox ID="txtAccNum" runat="server" /></td></tr>
            <tr><td>IFSC Code</td><td><asp:TextBox ID="txtCode" runat="server" /></td></tr>
            <tr><td>Bank / Branch</td><td><asp:TextBox ID="txtBankBranchName" runat="server" /></td></tr>
            <tr><td>Amount excluding Service Tax</td><td><asp:TextBox ID="txtExcludingTax" runat="server" /></td></tr>
            <tr><td>Service Tax</td><td><asp:TextBox ID="txtServiceTax" runat="server" /></td></tr>
            <tr><td>Net Payable</td><td><asp:TextBox ID="txtNetPayable" runat="server" /></td></tr>
            <tr><td>S.T. Reg. No.</td><td><asp:TextBox ID="txtRegNo" runat="server" /></td></tr>
        </table>
    </div>

    <table>
        <tr><td id="rwNote" runat="server"><asp:Label ID="lblmsg" runat="server" /></td></tr>
        <tr>
            <td id="rowAccNo" runat="server">
                <asp:Label ID="lblAccNoHeader" runat="server" Text="Acc No. : " />
                <asp:Label ID="lblAccNo" runat="server" />
                <div id="AdditionalAcInfo" runat="server">
                    <asp:Label ID="lblCustomerIDHead" runat="server" Text="Customer ID : " />
                    <asp:Label ID="lblCustomerID" runat="server" />
                    <div id="SubAdditionalAcInfo" runat="server">
                        <asp:Label ID="lblURNHead" runat="server" Text="URN : " />
                        <asp:Label ID="lblURN" runat="server" />
                    </div>
                </div>
            </td>
        </tr>
        <tr>
            <td id="rowCorrRequest" runat="server">
                Correction request:
                <asp:DropDownList ID="ddlGrievanceAddress" runat="server">
                    <asp:ListItem Text="Select" Value="-1" />
                    <asp:ListItem Text="Name" Value="1" />
                    <asp:ListItem Text="PAN" Value="2" />
                    <asp:ListItem Text="Amount" Value="3" />
                    <asp:ListItem Text="Date" Value="4" />
                    <asp:ListItem Text="Other" Value="5" />
                </asp:DropDownList>
                <asp:Button ID="btnCorrRequest" runat="server" Text="Send Request" OnClick="btnCorrRequest_Click" />
            </td>
        </tr>
    </table>

    <div>
        <asp:Button ID="btnNew" runat="server" Text="New" OnClick="btnNew_Click" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClientClick="return ValidateSave();" OnClick="btnSave_Click" />
        <asp:Button ID="btnBranchInput" runat="server" Text="Branch Input" OnClick="btnBranchInput_Click" />
        <asp:Button ID="btnOpenSearch" runat="server" Text="Search" OnClick="btnOpenSearch_Click" />
        <asp:Button ID="btnReport" runat="server" Text="Report" OnClick="btnReport_Click" />
        <asp:Button ID="btnDailyReport" runat="server" Text="Daily Payment Report" OnClientClick="return ShowReportDialog(1);" />
        <asp:Button ID="btnCBSFile" runat="server" Text="CBS File" OnClientClick="return ShowReportDialog(2);" />
    </div>
    <table>
        <tr id="trCBS" runat="server">
            <td><asp:HyperLink ID="hlinkDownloadSkippedFile" runat="server" Text="Download payment summary" Visible="false" /></td>
            <td><asp:HyperLink ID="hlinkDownloadFile" runat="server" Text="Download CBS file" Visible="false" /></td>
        </tr>
    </table>
    <asp:Label ID="lblNote" runat="server" />
    <asp:Label ID="lblBulk" runat="server" Visible="false" />

    <%-- Search. --%>
    <asp:Panel ID="pnlSearch" runat="server">
        <table>
            <tr>
                <td>Deduction Serial No.</td>
                <td><asp:TextBox ID="txtSearchDedSerialNo" runat="server" /></td>
                <td><asp:Label ID="lblSearchSection" runat="server" Text="Sections" /></td>
                <td>
                    <asp:DropDownList ID="ddlSearchSection" runat="server" Visible="false" OnDataBound="ddlDetails_DataBound">
                        <asp:ListItem Text="Select" Value="-1" />
                    </asp:DropDownList>
                    <asp:TextBox ID="txtSection" runat="server" />
                    <asp:Panel ID="Panel1" runat="server" style="display:none;background:#fff;border:1px solid #888">
                        <asp:CheckBoxList ID="chkSections" runat="server" />
                    </asp:Panel>
                    <cc1:PopupControlExtender ID="PopEx" runat="server" TargetControlID="txtSection" PopupControlID="Panel1" />
                </td>
            </tr>
            <tr>
                <td>Deductee Name</td>
                <td><asp:TextBox ID="txtSearchName" runat="server" /></td>
                <td>Amount Paid From / To</td>
                <td><asp:TextBox ID="txtSearchAmountFrom" runat="server" /> <asp:TextBox ID="txtSearchAmountTo" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSearchPaidDate" runat="server" Text="Paid/Credited Date" /> From / To</td>
                <td><asp:TextBox ID="txtSearchPaidDateFrom" runat="server" /> <asp:TextBox ID="txtSearchPaidDateTo" runat="server" /></td>
                <td><asp:Label ID="lblSearchDeducted" runat="server" Text="Tax Deducted Amount" /> From / To</td>
                <td><asp:TextBox ID="txtSrchTaxDeductedFrom" runat="server" /> <asp:TextBox ID="txtSrchTaxDeductedTo" runat="server" /></td>
            </tr>
            <tr>
                <td><asp:Label ID="lblSearchDeductedDate" runat="server" Text="Tax Deducted Date" /> From / To</td>
                <td><asp:TextBox ID="txtSrchTaxDateFrom" runat="server" /> <asp:TextBox ID="txtSrchTaxDateTo" runat="server" /></td>
                <td>Remarks</td>
                <td>
                    <asp:DropDownList ID="ddlSearchNonDedReason" runat="server">
                        <asp:ListItem Text="Select" Value="-1" />
                    </asp:DropDownList>
                </td>
            </tr>
            <tr>
                <td id="tdReferenceNo" runat="server" colspan="2">
                    <asp:Label ID="lblSearchRefNo" runat="server" Text="Reference No." />
                    <asp:TextBox ID="txtSearchReferenceNo" runat="server" />
                </td>
                <td>PAN</td>
                <td>
                    <asp:DropDownList ID="ddlSearchPAN" runat="server" onchange="TogglePANRefNo();">
                        <asp:ListItem Text="All" Value="-1" />
                        <asp:ListItem Text="Invalid PAN (PANNOTAVBL / PANAPPLIED / PANINVALID)" Value="0" />
                        <asp:ListItem Text="PAN Reference No." Value="1" />
                    </asp:DropDownList>
                </td>
            </tr>
            <tr id="rowSearchAccNo" runat="server">
                <td>Account No.</td>
                <td><asp:TextBox ID="txtSearchAccNo" runat="server" /></td>
                <td id="td3" runat="server" colspan="2">Unique Reference No. <asp:TextBox ID="txtSearchUniqueRefNo" runat="server" /></td>
            </tr>
            <tr>
                <td id="td4" runat="server" colspan="4">PAN Reference No. <asp:TextBox ID="txtPANRefNo" runat="server" /></td>
            </tr>
            <tr id="rowSearchRTBranchCode" runat="server">
                <td id="td2" runat="server" colspan="4">RT Branch Code <asp:TextBox ID="txtSearchRTBranchCode" runat="server" /></td>
            </tr>
        </table>
        <table>
            <tr>
                <td><asp:Button ID="btnSearch" runat="server" Text="Search" OnClick="btnSearch_Click" /></td>
                <td id="rowSearchBranch" runat="server"><asp:Button ID="btnSearchBranch" runat="server" Text="Search ZO" OnClick="btnSearchBranch_Click" /></td>
                <td><asp:Button ID="btnClear" runat="server" Text="Show All" OnClick="btnClear_Click" /></td>
                <td id="rowShowAllBranch" runat="server"><asp:Button ID="btnShowAllBranch" runat="server" Text="Show All ZO" OnClick="btnShowAllBranch_Click" /></td>
                <td id="rowShowAllVendor" runat="server" Visible="false"><asp:Button ID="btnShowAllVendor" runat="server" Text="Show All Vendor" OnClick="btnShowAllVendor_Click" /></td>
                <td><asp:Button ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" /></td>
            </tr>
        </table>
    </asp:Panel>

    <%-- The deductions of the return, a page at a time. --%>
    <asp:Panel ID="navPanel" runat="server" ScrollBars="Auto">
        <asp:Repeater ID="rptrDeduction" runat="server" OnItemDataBound="rptrDeduction_ItemDataBound" OnItemCommand="rptrDeduction_ItemCommand">
            <HeaderTemplate>
                <table border="1">
                    <tr>
                        <td>Sl. No.</td>
                        <td>Deductee Name</td>
                        <td>PAN</td>
                        <td>Section</td>
                        <td>Challan No.</td>
                        <td>Challan Date</td>
                        <td>BSR Code</td>
                        <td>Amount Paid</td>
                        <td><asp:Label ID="lblDate" runat="server" Text="Paid/Credited Date" /></td>
                        <td id="headerITRate" runat="server">IT Rate</td>
                        <td>Income Tax</td>
                        <td>Surcharge Rate</td>
                        <td>Surcharge</td>
                        <td>Cess Rate</td>
                        <td>Education Cess</td>
                        <td id="headerTaxRate" runat="server">Tax Rate</td>
                        <td><asp:Label ID="lblTaxDeducted" runat="server" Text="Tax Deducted" /></td>
                        <td><asp:Label ID="lblTaxDedDate" runat="server" Text="Tax Deducted Date" /></td>
                        <td id="headerBookEntry" runat="server">Book Entry</td>
                        <td><asp:Label ID="lblNonDeductionReason" runat="server" Text="Remarks for Deduction" /></td>
                        <td id="headerGrossUp" runat="server">Grossed Up</td>
                        <td id="headerValueOfPur" runat="server">Value of Purchase</td>
                        <td id="headerTCSCertDate" runat="server">Certificate Date</td>
                        <td>Source</td>
                        <td id="headerDeductionAction" runat="server" colspan="2">Action</td>
                        <td id="headerBranchInputAction" runat="server" colspan="2">Action</td>
                    </tr>
            </HeaderTemplate>
            <ItemTemplate>
                    <tr>
                        <td><%# Eval("SLNo") %></td>
                        <td><%# Eval("DeducteeName") %></td>
                        <td><%# Eval("DeducteePAN") %></td>
                        <td><asp:Label ID="lblSectionName" runat="server" Text='<%# Eval("SectionName") %>' ToolTip='<%# Eval("SectionID", "Section ID {0}") %>' /></td>
                        <td><%# Eval("ChallanNo") %></td>
                        <td><%# Eval("ChallanPaidDate") %></td>
                        <td><%# Eval("BSR") %></td>
                        <td><%# Eval("PaymentAmount") %></td>
                        <td><%# Eval("PaymentDate") %></td>
                        <td id="dataITRate" runat="server"><%# Eval("IncomeTaxRate") %></td>
                        <td><%# Eval("IncomeTax") %></td>
                        <td><%# Eval("SurChargeRate") %></td>
                        <td><%# Eval("SurCharge") %></td>
                        <td><%# Eval("EducationCessRate") %></td>
                        <td><%# Eval("EducationCess") %></td>
                        <td id="dataTaxRate" runat="server"><%# Eval("TaxDeductionRate") %></td>
                        <td><%# Eval("TaxDeducted") %></td>
                        <td><%# Eval("TaxDeductionDate") %></td>
                        <td id="dataBookEntry" runat="server"><%# Eval("BookEntry") %></td>
                        <td><%# Eval("NonDeductedReason") %></td>
                        <td id="dataGrossUp" runat="server"><%# Eval("GrossedUp") %></td>
                        <td id="tdValueofPurchase" runat="server"><%# Eval("PurchaseValue") %></td>
                        <td id="tdCertDate" runat="server"><%# Eval("CertificateDate") %></td>
                        <td><asp:Label ID="lblEntryType" runat="server" Text='<%# Eval("Source") %>' /></td>
                        <td id="edit" runat="server"><asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandName="Edit" CommandArgument='<%# Eval("DedPartID") %>' ToolTip='<%# Eval("DedID", "Deduction ID {0}") %>' /></td>
                        <td id="coldelete" runat="server"><asp:LinkButton ID="lnkDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Eval("DedPartID") %>' /></td>
                        <td id="view" runat="server"><asp:LinkButton ID="lnkView" runat="server" Text="View" CommandName="View" CommandArgument='<%# Eval("DedPartID") %>' /></td>
                        <td id="print" runat="server"><asp:LinkButton ID="lnkPrint" runat="server" Text="Print" CommandName="Print" CommandArgument='<%# Eval("DedPartID") %>' /></td>
                    </tr>
            </ItemTemplate>
            <FooterTemplate>
                </table>
            </FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
    <table id="tblPagination" runat="server" style="display:none">
        <tr>
            <td><asp:Label ID="lblDeductionTotal" runat="server" /></td>
            <td><asp:Label ID="ASPxLabel4" runat="server" Text="Records per page" /></td>
            <td>
                <asp:DropDownList ID="ddlGoTo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlGoTo_SelectedIndexChanged">
                    <asp:ListItem Text="10" Value="10" />
                    <asp:ListItem Text="20" Value="20" />
                    <asp:ListItem Text="50" Value="50" />
                    <asp:ListItem Text="100" Value="100" />
                </asp:DropDownList>
            </td>
            <td><asp:Label ID="lblGridStatus" runat="server" /></td>
            <td>
                <asp:Button ID="btnFirst" runat="server" Text="First" OnClick="btnFirst_Click" />
                <asp:Button ID="btnPrevious" runat="server" Text="Previous" OnClick="btnPrevious_Click" />
                <asp:TextBox ID="txtGoToPage" runat="server" Columns="4" AutoPostBack="true" OnTextChanged="txtGoToPage_TextChanged" />
                <asp:Button ID="btnNext" runat="server" Text="Next" OnClick="btnNext_Click" />
                <asp:Button ID="btnLast" runat="server" Text="Last" OnClick="btnLast_Click" />
            </td>
        </tr>
    </table>
</asp:View>

<%-- View 1: the part payments of one deduction, each linked with its own challan. --%>
<asp:View ID="vwPartPayment" runat="server" OnActivate="vwPartPayment_Activate">
    <table>
        <tr><td>Deduction Serial No.</td><td><asp:TextBox ID="txtPPSlNo" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Amount to split</td><td><asp:TextBox ID="txtPPAmountToCalculate" runat="server" onkeyup="CalculatePP();" /></td></tr>
        <tr><td>Income Tax</td><td><asp:TextBox ID="txtPPIncomeTax" runat="server" onkeyup="TotalPP();" /></td></tr>
        <tr><td>Surcharge</td><td><asp:TextBox ID="txtPPSurcharge" runat="server" onkeyup="TotalPP();" /></td></tr>
        <tr><td>Education Cess</td><td><asp:TextBox ID="txtPPEduCess" runat="server" onkeyup="TotalPP();" /></td></tr>
        <tr><td>Total</td><td><asp:TextBox ID="txtPPTotal" runat="server" /></td></tr>
        <tr>
            <td>Challan Quarter</td>
            <td>
                <asp:DropDownList ID="ddlPPQuarter" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlPPQuarter_SelectedIndexChanged">
                    <asp:ListItem Text="Select" Value="-1" />
                </asp:DropDownList>
            </td>
        </tr>
        <tr>
            <td>Challan Serial No.</td>
            <td>
                <asp:TextBox ID="txtPPChallanSlNo" runat="server" onchange="FetchChallan(this.value, 'PP');" />
                <cc1:AutoCompleteExtender ID="partPaymentAutoCompleteExtender" runat="server" TargetControlID="txtPPChallanSlNo"
                    ServiceMethod="GetChallanSerialNumbers" MinimumPrefixLength="1" CompletionInterval="300"
                    CompletionSetCount="20" OnClientItemSelected="ChallanSelected" />
            </td>
        </tr>
        <tr><td>Bank Challan No.</td><td><asp:TextBox ID="txtPPChallanNo" runat="server" ReadOnly="true" /></td></tr>
        <tr><td>Challan Date</td><td><asp:TextBox ID="txtPPChallanDate" runat="server" ReadOnly="true" /></td></tr>
        <tr>
            <td>Challan Income Tax / Surcharge / Education Cess</td>
            <td>
                <asp:TextBox ID="txtPPChallanIncomeTax" runat="server" ReadOnly="true" />
                <asp:TextBox ID="txtPPChallanSurcharge" runat="server" ReadOnly="true" />
                <asp:TextBox ID="txtPPChallanEduCess" runat="server" ReadOnly="true" />
            </td>
        </tr>
        <tr><td>Challan Amount</td><td><asp:TextBox ID="txtPPChallanTotalAmount" runat="server" ReadOnly="true" /></td></tr>
        <tr>
            <td colspan="2">
                <asp:Button ID="btnPPNew" runat="server" Text="New" OnClientClick="return NewPartPayment();" />
                <asp:Button ID="btnPPSave" runat="server" Text="Save" OnClick="btnPPSave_Click" />
                <asp:Button ID="btnPPClose" runat="server" Text="Close" OnClick="btnPPClose_Click" />
            </td>
        </tr>
    </table>
    <asp:Label ID="lblPPNote" runat="server" Visible="false" />
    <asp:Panel ID="partPaymentPanel" runat="server" ScrollBars="Auto">
        <asp:Repeater ID="rptrPartPayment" runat="server" OnItemCommand="rptrPartPayment_ItemCommand" OnItemDataBound="rptrPartPayment_ItemDataBound">
            <HeaderTemplate>
                <table border="1">
                    <tr>
                        <td>Deduction ID</td>
                        <td>Branch</td>
                        <td>Form</td>
                        <td>Quarter</td>
                        <td>Income Tax</td>
                        <td>Surcharge</td>
                        <td>Education Cess</td>
                        <td>Tax Deducted</td>
                        <td>Challan</td>
                        <td colspan="2">Action</td>
                    </tr>
            </HeaderTemplate>
            <ItemTemplate>
                    <tr>
                        <td><%# Eval("DeductionID") %></td>
                        <td><%# Eval("BranchId") %></td>
                        <td><%# Eval("FormType") %></td>
                        <td><%# Eval("Quarter") %></td>
                        <td><%# Eval("IncomeTax") %></td>
                        <td><%# Eval("Surcharge") %></td>
                        <td><%# Eval("EducationCess") %></td>
                        <td><%# Eval("TaxDeducted") %></td>
                        <td><%# Eval("ChallanSerialNo") %></td>
                        <td><asp:LinkButton ID="lnkEdit" runat="server" Text="Edit" CommandName="Edit" CommandArgument='<%# Eval("DeductionID") %>' /></td>
                        <td><asp:LinkButton ID="lnkDelete" runat="server" Text="Delete" CommandName="Delete" CommandArgument='<%# Eval("DeductionID") %>' /></td>
                    </tr>
            </ItemTemplate>
            <FooterTemplate>
                </table>
            </FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
</asp:View>

<%-- View 2: payments entered by the branches, to pick one for a deduction. --%>
<asp:View ID="viewBranchInput" runat="server">
    <asp:Button ID="btnSearchBranchInput" runat="server" Text="Search" OnClick="btnSearchBranchInput_Click" />
    <asp:Button ID="btnBack" runat="server" Text="Back" OnClick="btnBack_Click" />
    <asp:Panel ID="pnlBranchInputSearch" runat="server" style="display:none">
        <table>
            <tr>
                <td>Branch Name</td><td><asp:TextBox ID="txtSearchBranchName" runat="server" /></td>
                <td><asp:Label ID="Label11" runat="server" Text="Branch Code" /></td><td><asp:TextBox ID="txtSearchBranchCode" runat="server" /></td>
            </tr>
            <tr>
                <td>Vendor Name</td><td><asp:TextBox ID="txtSearchVendorName" runat="server" /></td>
                <td><asp:Label ID="Label9" runat="server" Text="Vendor PAN" /></td><td><asp:TextBox ID="txtSearchVendorPAN" runat="server" /></td>
            </tr>
            <tr>
                <td>Amount From / To</td>
                <td><asp:TextBox ID="txtAmountEnteredFrom" runat="server" /> <asp:TextBox ID="txtAmountEnteredTo" runat="server" /></td>
                <td>BGL Code</td><td><asp:TextBox ID="txtSearchBGLCode" runat="server" /></td>
            </tr>
            <tr><td>Created On (dd/MM/yyyy)</td><td colspan="3"><asp:TextBox ID="txtCreationDate" runat="server" /></td></tr>
            <tr>
                <td colspan="4">
                    <asp:Button ID="btnSearchPaymentDetails" runat="server" Text="Search" OnClick="btnSearchPaymentDetails_Click" />
                    <asp:Button ID="btnSearchBranchInputClear" runat="server" Text="Clear" OnClick="btnSearchBranchInputClear_Click" />
                    <asp:Button ID="btnSearchBranchInputClose" runat="server" Text="Close" OnClick="btnSearchBranchInputClose_Click" />
                </td>
            </tr>
        </table>
    </asp:Panel>
    <asp:Panel ID="pnlBranchInput" runat="server" ScrollBars="Auto">
        <asp:Repeater ID="repeaterBranchInput" runat="server" OnItemCommand="repeaterBranchInput_ItemCommand">
            <HeaderTemplate>
                <table border="1">
                    <tr>
                        <td>ID</td>
                        <td>Created On</td>
                        <td>Branch</td>
                        <td>Vendor Name</td>
                        <td>PAN</td>
                        <td>Serial No.</td>
                        <td>Section</td>
                        <td>BGL Code</td>
                        <td>Bill No.</td>
                        <td>Bill Date</td>
                        <td>Payment Amount</td>
                        <td></td>
                    </tr>
            </HeaderTemplate>
            <ItemTemplate>
                    <tr>
                        <td><%# Eval("ID") %></td>
                        <td><%# Eval("CreatedDate") %></td>
                        <td><%# Eval("BranchName") %></td>
                        <td><%# Eval("Vendor_Name") %></td>
                        <td><%# Eval("PAN") %></td>
                        <td><%# Eval("Serial_Number") %></td>
                        <td><%# Eval("SectionName") %></td>
                        <td><%# Eval("BGLCode") %></td>
                        <td><%# Eval("BillNumber") %></td>
                        <td><%# Eval("BillDate") %></td>
                        <td><%# Eval("PaymentAmount") %></td>
                        <td>
                            <asp:Label ID="lblSectionID" runat="server" Text='<%# Eval("SectionID") %>' Visible="false" />
                            <asp:LinkButton ID="lnkSelect" runat="server" Text="Select" CommandName="Select" CommandArgument='<%# Eval("ID") %>' />
                        </td>
                    </tr>
            </ItemTemplate>
            <FooterTemplate>
                </table>
            </FooterTemplate>
        </asp:Repeater>
    </asp:Panel>
    <table>
        <tr>
            <td><asp:Label ID="lblRecordsPerPage" runat="server" Text="Records per page" /></td>
            <td>
                <asp:DropDownList ID="ddlBranchInputGoTo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlBranchInputGoTo_SelectedIndexChanged">
                    <asp:ListItem Text="10" Value="10" />
                    <asp:ListItem Text="20" Value="20" />
                    <asp:ListItem Text="50" Value="50" />
                    <asp:ListItem Text="100" Value="100" />
                </asp:DropDownList>
            </td>
            <td><asp:Label ID="lblBranchInputStatus" runat="server" /></td>
            <td>
                <asp:Button ID="btnBranchInputFirst" runat="server" Text="First" OnClick="btnBranchInputFirst_Click" />
                <asp:Button ID="btnBranchInputPrevious" runat="server" Text="Previous" OnClick="btnBranchInputPrevious_Click" />
                <asp:TextBox ID="txtBranchInputGoTo" runat="server" Columns="4" AutoPostBack="true" OnTextChanged="txtBranchInputGoTo_TextChanged" />
                <asp:Button ID="btnBranchInputNext" runat="server" Text="Next" OnClick="btnBranchInputNext_Click" />
                <asp:Button ID="btnBranchInputLast" runat="server" Text="Last" OnClick="btnBranchInputLast_Click" />
            </td>
        </tr>
    </table>
</asp:View>

<%-- View 3: the deduction report between two dates. --%>
<asp:View ID="viewReport" runat="server">
    <table>
        <tr><td>From Date (dd/MM/yyyy)</td><td><asp:TextBox ID="txtFromDate" runat="server" /></td></tr>
        <tr><td>To Date (dd/MM/yyyy)</td><td><asp:TextBox ID="txtToDate" runat="server" /></td></tr>
        <tr>
            <td colspan="2">
                <asp:Button ID="btnPreview" runat="server" Text="Preview" OnClick="btnPreview_Click" />
                <asp:Button ID="btnBackTo" runat="server" Text="Back" OnClick="btnBackTo_Click" />
            </td>
        </tr>
    </table>
</asp:View>

</asp:MultiView>
</ContentTemplate>
</asp:UpdatePanel>
</asp:Content>
