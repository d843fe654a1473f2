/*
 * Looks of CommonHintDlg's hint.
 */
public enum EHintBoxStyle
{
    eStyle_Normal = 0,
}
