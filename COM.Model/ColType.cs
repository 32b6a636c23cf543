/*
 * Lists the kinds of control a grid column can show.
 */
namespace COM.Constants
{
    /// <summary>
    /// 表格列的控件类型
    /// </summary>
    public enum ColType
    {
        TextBlock,
        Button,
        CheckBox,
        TextBox
    }
}
