/*
 * Represents one Outlook contact or contact group as a grid row. It takes its address and names as
 * given and keeps the member list of a group for a summary text.
 */
using System.Collections.Generic;
using ZallaTo.OfsOutlookAddin.Application.Services.OutlookItems;
using ZallaTo.OfsOutlookAddin.Domain.Utils;
using Reactive.Bindings;

namespace ZallaTo.OfsOutlookAddin.Application.WPF.ViewModels.DataGrids
{
    class OutlookContactViewModel : ViewModelBase
    {
        public ReactivePropertySlim<string> Id { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> EMailAddress { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> Name { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> DispName { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<bool> IsGroup { get; } = new ReactivePropertySlim<bool>();
        /// <summary>
        /// The list passed to the constructor is kept by reference, not copied.
        /// </summary>
        public List<OutlookContactItem> GroupMembers { get; }
        /// <summary>
        /// This is recomputed on every read and raises no change notification when IsGroup changes.
        /// It yields an empty string for a non-group contact.
        /// </summary>
        public string GroupMembersSummary => (IsGroup.Value != true) ? "" : OutlookContactItem.GetSummary(GroupMembers);

        public OutlookContactViewModel(string emailAddress, string name, string dispName, bool isGroup, List<OutlookContactItem> groupMembers)
        {
            Id.Value = System.Guid.NewGuid().ToString();
            EMailAddress.Value = emailAddress;
            Name.Value = name;
            DispName.Value = dispName;
            IsGroup.Value = isGroup;
            GroupMembers = groupMembers;
        }
    }
}
