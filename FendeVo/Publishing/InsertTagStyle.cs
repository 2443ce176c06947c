/*
 * Two ways of presenting tag insertion: a button or a drop-down list.
 */
namespace FendeVo.Publishing
{
    public enum InsertTagStyle
    {
        Button,
        DropDownList,
    }
}
