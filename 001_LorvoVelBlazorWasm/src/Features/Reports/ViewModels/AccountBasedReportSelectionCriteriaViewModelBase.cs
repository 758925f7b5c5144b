/*
 * Holds the selected account for report criteria screens that filter by one account. Its setter
 * raises PropertyChanged only on a real change. The download name is built from the local date,
 * the report's Name and, when an account is set and found, its short name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public abstract class AccountBasedReportSelectionCriteriaViewModelBase : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
{
    protected readonly AccountService _accountService;

    protected AccountBasedReportSelectionCriteriaViewModelBase(ProcessingDateService processingDateService, UsersService usersService, OrgService orgService, IBlazorDownloadFileService blazorDownloadFileService, IErrorHandlerAccessor errorHandlerAccessor, ILoaderAccessor loaderAccessor, AccountService accountService) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
    {
        _accountService = accountService;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public bool AccountSpecified => AccountId.HasValue();

    private int _accountId;
    public int AccountId
    {
        get => _accountId;
        set
        {
            // Skipping an equal value means subscribers are notified only when the selection
            // actually changes.
            if (value != _accountId)
            {
                _accountId = value;
                // CallerMemberName fills in "AccountId", so listeners get the property name
                // without a string literal.
                OnPropertyChanged();
            }
        }
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected override async Task<string> GetDownloadedFileNameAsync()
    {
        var nameSb = new StringBuilder();
        // Uses local time, so with Name "Herd" this gives "yyyyMMdd_Herd" for today's date.
        nameSb.AppendFormat("{0}_{1}", DateTime.Now.ToString("yyyyMMdd"), Name);
        // Zero is treated as no account, so no lookup is made. A null lookup result also leaves
        // the name unsuffixed, so "yyyyMMdd_Herd" stays as it is rather than becoming
        // "yyyyMMdd_Herd_North".
        if (AccountId != 0)
        {
            var account = await _accountService.GetAsync(AccountId);
            if(account is not null)
            {
                nameSb.AppendFormat("_{0}", account.ShortName);
            }
        }
        return nameSb.ToString();
    }
}
