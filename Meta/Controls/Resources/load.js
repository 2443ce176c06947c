// FormPage: 提交表单前调用 waiting(), 返回 false 则不提交
function waiting() {
    document.body.style.cursor = 'wait';
    return true;
}
