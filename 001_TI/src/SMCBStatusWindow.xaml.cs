/*
 * Displays the PIN state of the SMC-B card found among the connector's cards and lets the user
 * change, unblock or verify that PIN at the card reader. ShowStatus opens the window, picks the
 * first SMC-B from the proxy's card list and starts CheckPinStatus, which turns the proxy's PIN
 * status reply into a bound message and stores the status in pinStatus. The button handlers send
 * the card handle to the proxy while a wait dialog is shown, report the outcome as a balloon tip
 * and then call CheckPinStatus again. The unblock handler chooses between PUK unblocking and PIN
 * verification from the pinStatus left by the last status check, so that check must have run
 * first.
 */
using Lanmeria.Libs.Utils.Extensions;
using Lanmeria.TIProxyService.Lib;
using Lanmeria.TIProxyService.Lib.ENUM;
using Lanmeria.TIProxyServiceClient;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace TI
{
  /// <summary>
  /// Interaction logic for SMCBStatusWindow.xaml
  /// </summary>
  public partial class SMCBStatusWindow : Window, INotifyPropertyChanged
  {
    #region ---------------------- properties ---------------------
    /// <summary>
    /// Backing field for the status text bound in the window; it changes only through the property
    /// so bindings are notified.
    /// </summary>
    private String cardVerifyPinStatus;

    public String CardVerifyPinStatus
    {
      get { return cardVerifyPinStatus; }
      set
      {
        cardVerifyPinStatus = value;
        if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs("CardVerifyPinStatus"));
      }
    }

    private CardDataItem smcbcarddata;

    /// <summary>
    /// Holds the SMC-B chosen by ShowStatus; the handlers and CheckPinStatus do nothing while it is
    /// null.
    /// </summary>
    public CardDataItem SMCBCardData
    {
      get { return smcbcarddata; }
      set { smcbcarddata = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SMCBCardData")); }
    }
    #endregion
    #region ---------------------- ctor and events ---------------------
    public SMCBStatusWindow()
    {
      InitializeComponent();
      // Ties the window to the application's main window so it stays with it.
      this.Owner = Application.Current.MainWindow;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    /// <summary>
    /// Last PIN status read by CheckPinStatus; until a check succeeds it holds the enum's default
    /// value, which btnUnblockPin_Click handles through its final else branch.
    /// </summary>
    TIEnums.PinStatusEnum pinStatus;
    private ProxyClient _proxyClient;


    /// <summary>
    /// Entry point: the window is shown before the card list is fetched, so it is already visible
    /// when the proxy returns no valid result, and in that case no message is given.
    /// </summary>
    public static void ShowStatus(ProxyClient proxyClient)
    {
      var dlg = new SMCBStatusWindow();
      // The window binds to itself so XAML bindings reach CardVerifyPinStatus and SMCBCardData.
      dlg.DataContext = dlg;
      dlg._proxyClient = proxyClient;
      dlg.Show();
      var Result = JsonConvert.DeserializeObject<ResultValue>(proxyClient.ConnectorCards());
      if (Result != null && Result.valid)
      {
        // Only the first card whose type matches the SMC-B description is kept; later matches are
        // ignored.
        foreach (dynamic item in Result.value.Result)
        {
          var cardData = new CardDataItem(item);
          if (cardData.CardType == TIEnums.CardTypeEnum.SMC_B.GetDescription())
          {
            dlg.SMCBCardData = cardData;
            break;
          }
        }
        // With no SMC-B a warning balloon appears, but the already shown window stays open.
        if (dlg.SMCBCardData != null)
          dlg.CheckPinStatus();
        else
          TI.StaticClasses.TIClientHelper.NotifyBalloonTipWarning("SMC-B Pin", "keine SMC-B gefunden!", 5000);
      }

    }

    /// <summary>
    /// Runs as async void, so callers do not wait for it and exceptions are not returned to them.
    /// An invalid reply leaves the previous message unchanged.
    /// </summary>
    private async void CheckPinStatus()
    {
      if (SMCBCardData != null && !String.IsNullOrEmpty(SMCBCardData.CardHandle))
      {
        ResultValue Result = null;
        Dictionary<string, string> CardData = new Dictionary<string, string>();
        // The proxy expects the card handle under the "ehchandle" key; every call in this file
        // sends it the same way.
        CardData.Add("ehchandle", SMCBCardData.CardHandle);
        Result = ResultValue.ResultValueFromString(await _proxyClient.ConnectorPinStatusAsync(CardData));

        if (Result != null && Result.valid)
        {
          string status = Result.value.Result.Status.Result;
          pinStatus = (TIEnums.PinStatusEnum)Result.value.Result.PinStatus; // 1=Transport-Pin 2=Changed-Pin 3=Entsperren/PUK 4=Entsperren/PIN 
          string leftTries = Result.value.Result.LeftTries;
          // The failure text is set first and then extended by the switch; statuses without a
          // case, such as the changed-PIN state, keep this text with no hint.
          this.CardVerifyPinStatus = string.Format("Pin Prüfung der SMC-B war nicht erfolgreich! PinStatus = {0} / Versuche={1}", pinStatus, leftTries ?? "?");
          switch (this.pinStatus)
          {
            case TIEnums.PinStatusEnum.TRANSPORT_PIN:
              this.CardVerifyPinStatus += "\r\nBitte Transport-Pin durch Vergabe einer individuellen PIN entsperren (Pin ändern)";
              break;
            case TIEnums.PinStatusEnum.UNBLOCK_PUK:
              this.CardVerifyPinStatus += "\r\nBitte Karte durch Eingabe der PUK entsperren (Pin entsperren)";
              break;
            case TIEnums.PinStatusEnum.UNBLOCK_PIN:
              this.CardVerifyPinStatus += "\r\nBitte Karte durch Eingabe der PIN entsperren (Pin entsperren)";
              break;
            case TIEnums.PinStatusEnum.UNDEFINED:
              // UNDEFINED replaces the failure text completely instead of appending to it.
              this.CardVerifyPinStatus = string.Format("SMC-B Karte ist entsperrt. PinStatus = {0}", pinStatus);
              break;
          }
        }
      }
    }

    /// <summary>
    /// A null CardHandle passes this check, since only the empty string is excluded.
    /// </summary>
    private async void btnChangePin_Click(object sender, RoutedEventArgs e)
    {
      if (this.SMCBCardData != null && this.SMCBCardData.CardHandle != "")
      {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("ehchandle", SMCBCardData.CardHandle);
        string text = "";
        // The wait dialog is closed in finally, so it disappears even when the proxy call throws;
        // the exception still leaves the handler.
        WaitDlg wdlg = WaitDlg.ShowWaitDlg(this, "SMC-B-Pin ändern", "Bitte die PIN am Kartenleser ändern");
        try
        {
          text = await this._proxyClient.ConnectorChangePinAsync(dictionary);
        }
        finally
        {
          wdlg.Close();
        }
        if (text != null)
        {
          var result = JsonConvert.DeserializeObject<ResultValue>(text);
          if (result != null && result.valid)
          {
            string status = result.value.Result.ChangePinResponse1.Status.Result;
            // Only a PinResult of 1 counts as success; any other value is reported with its enum
            // name.
            int pinResult = Convert.ToInt32(result.value.Result.ChangePinResponse1.PinResult);
            string leftTries = result.value.Result.ChangePinResponse1.LeftTries;

            if (pinResult != 1)
            {
              // Enum.GetName returns null for a number not defined in PinResultEnum, which
              // string.Format prints as empty, leaving only the number in brackets.
              string text2 = Enum.GetName(typeof(TIEnums.PinResultEnum), pinResult);
              TI.StaticClasses.TIClientHelper.NotifyBalloonTipError("SMC-B Pin",
                  string.Format("Pin Änderung nicht erfolgreich!\r\nPinResult = {0} ({1})\r\nVersuche={2} ",
                  text2, pinResult, leftTries ?? "?"), 5000);
            }
            else
            {
              TI.StaticClasses.TIClientHelper.NotifyBalloonTipInfo("SMC-B Pin", "Pin Änderung war erfolgreich.", 5000);
            }
            // The status is re-read after both success and failure so the message and pinStatus
            // match the card's new state.
            this.CheckPinStatus();
          }
        }
      }
    }

    private async void btnUnblockPin_Click(object sender, RoutedEventArgs e)
    {
      if (this.SMCBCardData != null && this.SMCBCardData.CardHandle != "")
      {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        dictionary.Add("ehchandle", SMCBCardData.CardHandle);
        string text = "";
        WaitDlg wdlg;
        // The branch depends on pinStatus from the last CheckPinStatus; a stale value picks the
        // wrong operation.
        if (this.pinStatus == TIEnums.PinStatusEnum.UNBLOCK_PUK) // Entsperren mit PUK
        {
          wdlg = WaitDlg.ShowWaitDlg(this, "SMC-B-Pin entsperren", "Bitte die PUK am Kartenleser eingeben");
          try
          {
            // PUK unblocking goes through ConnectorUnblockPinAsync, while the PIN branch below
            // uses ConnectorVerifyPinAsync.
            text = await this._proxyClient.ConnectorUnblockPinAsync(dictionary);
          }
          finally
          {
            wdlg.Close();
          }
          if (text != null)
          {
            var result = JsonConvert.DeserializeObject<ResultValue>(text);
            if (result != null && result.valid)
            {
              string status = result.value.Result.UnblockPinResponse1.Status.Result;
              int pinResult = Convert.ToInt32(result.value.Result.UnblockPinResponse1.PinResult);
              string leftTries  = result.value.Result.UnblockPinResponse1.LeftTries;

              if (pinResult != 1)
              {
                string text2 = Enum.GetName(typeof(TIEnums.PinResultEnum), pinResult);
                TI.StaticClasses.TIClientHelper.NotifyBalloonTipError("SMC-B Pin",
                    string.Format("Karte wurde nicht entsperrt!\r\nPinResult = {0} ({1})\r\nVersuche={2} ",
                    text2, pinResult, leftTries ?? "?"), 5000);
              }
              else
              {
                TI.StaticClasses.TIClientHelper.NotifyBalloonTipInfo("SMC-B Pin", "Karte wurde erfolgreich entsperrt.", 5000);
              }
              this.CheckPinStatus();
            }
          }
        }
        else if (this.pinStatus == TIEnums.PinStatusEnum.UNBLOCK_PIN) // Entsperren mit PIN
        {
          wdlg = WaitDlg.ShowWaitDlg(this, "SMC-B-Pin entsperren", "Bitte die PIN am Kartenleser eingeben");
          try
          {
            text = await this._proxyClient.ConnectorVerifyPinAsync(dictionary);
          }
          finally
          {
            wdlg.Close();
          }
          if (text != null)
          {
            var result = JsonConvert.DeserializeObject<ResultValue>(text);
            if (result != null && result.valid)
            {
              string status = result.value.Result.VerifyPinResponse1.Status.Result;
              int pinResult = Convert.ToInt32(result.value.Result.VerifyPinResponse1.PinResult);
              string leftTries = result.value.Result.VerifyPinResponse1.LeftTries;

              if (pinResult != 1)
              {
                string text2 = Enum.GetName(typeof(TIEnums.PinResultEnum), pinResult);
                TI.StaticClasses.TIClientHelper.NotifyBalloonTipError("SMC-B Pin",
                    string.Format("Pin-Eingabe fehlerhaft!\r\nPinResult = {0} ({1})\r\nVersuche={2} ",
                    text2, pinResult, leftTries ?? "?"), 5000);
              }
              else
              {
                TI.StaticClasses.TIClientHelper.NotifyBalloonTipInfo("SMC-B Pin", "Pin Eingabe OK", 5000);
                // Only after a successful PIN entry is ConnectorInit called, with the argument 1.
                _proxyClient.ConnectorInit(1);
              }
              this.CheckPinStatus();
            }
          }
        }
        else
        {
          // Reached for every status other than the two unblock states, including the
          // transport-PIN state and the default before any check.
          TI.StaticClasses.TIClientHelper.NotifyBalloonTipInfo("SMC-B Pin", "Karte ist bereits entsperrt!", 5000);
        }
      }
    }

  }

}
