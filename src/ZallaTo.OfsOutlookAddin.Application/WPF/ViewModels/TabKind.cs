namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels
{
    /// <summary>
    /// サブウィンドウのタブ (値はタブの並び順)
    /// </summary>
    public enum TabKind
    {
        /// <summary>
        /// These values are also SelectedTabList indices and the text parameters of
        /// OnViewSelectedCommand.
        /// </summary>
        SendView = 0,
        ManualView = 1,
        ConfigurationView = 2,
        TermsView = 3,
        DebugConfigView = 4,
    }
}
