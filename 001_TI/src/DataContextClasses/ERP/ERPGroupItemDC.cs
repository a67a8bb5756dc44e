/*
 * Holds one group of prescriptions that share a PrescriptionGroupId, together with the status of
 * the card chosen to sign them. CheckSignaturModeStatus asks the proxy service for that card's
 * signature state. It turns the reply into HBAValid, SignatureMode and the German HBAStatus text
 * that the view binds to. Each of these properties notifies only through SetProperty, so unchanged
 * values raise no event.
 */
using Lanmeria.Utils;
using Lanmeria.TIProxyService.Lib.ENUM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using TI.Dialogs.KIM;
using TI.StaticClasses;

namespace TI.DataContextClasses.ERP
{
  ///  <summary>
  /// Gruppiert zugehörige Rezepte mit PrescriptionGroupId.
  /// Siehe https://gemspec.gematik.de/docs/gemSpec/gemSpec_BMP/gemSpec_BMP_V1.2.0/#6.2.2.6
  /// Zusammengehörende Verordnungen besitzen eine identische PrescriptionGroupId in ihrem Verordnungsdatensatz auf dem Fachdienst.
  /// Die ID besteht aus 5 Ziffern innerhalb des Strings, das 3. und 4. Zeichen gibt die Anzahl der Verordnungen in dieser Gruppe an, das letzte Zeichen ist eine Prüfziffer.
  /// </summary>
  public class ERPGroupItemDC : INotifyPropertyChanged
  {
    private string hBAStatus;
    private bool hBAValid;
    private CardDataItem selectedHBA;
    private TIEnums.SignatureModeEnum signatureMode;

    public string PrescriptionGroupId { get; set; }

    public int Count { get; set; }

    public ObservableCollection<ERPDataEx> Data { get; set; }

    public MainWindowStatusContext mainWindowStatusContext
    {
      // Read on every access from the main window's DataContext; it returns null if that context
      // is of another type.
      get { return Application.Current.MainWindow.DataContext as MainWindowStatusContext; }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Returns true only when the value actually changed. Equal values, including two nulls, leave
    /// the field alone and raise nothing.
    /// </summary>
    protected bool SetProperty<T> (ref T field, T newValue, [CallerMemberName] string propertyName = null)
    {
      if (!Equals (field, newValue))
      {
        field = newValue;
        PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
        return true;
      }
      return false;
    }

    public TIEnums.SignatureModeEnum SignatureMode
    {
      get { return signatureMode; }
      set { SetProperty (ref signatureMode, value, "SignatureMode"); }
    }

    public string HBAStatus
    {
      get { return hBAStatus; }
      set { SetProperty (ref hBAStatus, value, "HBAStatus"); }
    }

    public bool HBAValid
    {
      get { return hBAValid; }
      set { SetProperty (ref hBAValid, value, "HBAValid"); }
    }

    public CardDataItem SelectedHBA
    {
      get { return selectedHBA; }
      set { SetProperty (ref selectedHBA, value, "SelectedHBA"); }
    }

    /// <summary>
    /// async void, so callers cannot await it. They see the outcome only as the property
    /// notifications arrive after the service call returns.
    /// </summary>
    public async void CheckSignaturModeStatus (CardDataItem HBACardData)
    {
      SelectedHBA = HBACardData;
      // Resets validity first, so any path that does not explicitly succeed leaves the card marked
      // invalid.
      HBAValid = false;
      if (HBACardData != null && !string.IsNullOrEmpty (HBACardData.CardHandle))
      {
        ResultValue result = null;
        Dictionary<string, string> parameters = new Dictionary<string, string> ();
        parameters.Add ("ehchandle", HBACardData.CardHandle);
        result = ResultValue.ResultValueFromString (await ProxyClientFactory.Instance.CurrentClient.ConnectorSignatureStatusAsync (parameters));
        // Only a valid reply of type GetSignatureModeResponse counts as success. Anything else
        // goes to the fault branch below.
        if (result != null && result.valid && result.ValueResultType == "GetSignatureModeResponse")
        {
          HBAValid = true;
          // PIN is the default. It stays in place when the reply carries no SessionInfo.
          SignatureMode = TIEnums.SignatureModeEnum.PIN;
          dynamic response = result.value.Result;
          TIEnums.ComfortSignatureStatusEnum comfortStatus = (TIEnums.ComfortSignatureStatusEnum)response.ComfortSignatureStatus;
          if (response.SessionInfo != null)
            SignatureMode = (TIEnums.SignatureModeEnum)response.SessionInfo.SignatureMode;

          HBAStatus = "Signatur-Modus:";
          if (comfortStatus == TIEnums.ComfortSignatureStatusEnum.ENABLED)
          {
            HBAStatus += string.Format (" aktiviert -> Modus: {0}", SignatureMode);
            if (SignatureMode == TIEnums.SignatureModeEnum.COMFORT)
            {
              // For comfort mode, the status text also gets the remaining signature count and the
              // expiry converted from the ISO 8601 time in SessionInfo.
              HBAStatus += string.Format ("\r\nSignaturen verfügbar: {0}", (object)response.SessionInfo.CountRemaining);
              string timeRemaining = response.SessionInfo.TimeRemaining;
              HBAStatus += string.Format ("\r\nModus verfügbar bis: {0}", DateTools.ConvertIso8601ToDateTime (timeRemaining));
            }
          }
          else if (comfortStatus == TIEnums.ComfortSignatureStatusEnum.DISABLED)
          {
            HBAStatus += " inaktiv";
          }
        }
        else
        {
          // This branch also runs when result is null or carries no error object.
          string faultMessage = result?.value?.Error?.FaultMessage ?? result?.error?.FaultMessage ?? "keine gültige Antwort";
          HBAStatus = "Signatur-Modus: " + faultMessage;
          // This substring match overrides the status text and marks the card valid even though no
          // signature mode was returned.
          if (faultMessage.Contains ("Abfrage der Komfortsignatur deaktiviert"))
          {
            HBAStatus = "Abfrage der Komfortsignatur deaktiviert";
            HBAValid = true;
          }
        }
      }
      else
      {
        // No card or no handle: the status text is cleared and HBAValid stays false.
        HBAStatus = "";
      }
    }
  }
}
