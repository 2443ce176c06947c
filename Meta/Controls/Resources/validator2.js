// FieldValidator 的客户端校验: 空值不通过; 设了 validationexp 时值须匹配它
var _FieldValidator = {
    Init: function (accept, information, alert) { },
    EvaluateIsValid: function (val) {
        var value = document.getElementById(val.controltovalidate).value;
        if (value == '') return false;
        if (!val.validationexp) return true;
        var m = new RegExp(val.validationexp).exec(value);
        return m != null && m[0] == value;
    }
};
// Mono 的校验脚本按名称在表单对象上查找 evaluationfunction
if (window.theForm) theForm['_FieldValidator.EvaluateIsValid'] = _FieldValidator.EvaluateIsValid;
