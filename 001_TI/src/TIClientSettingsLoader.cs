/*
 * Stores TIClientSettings in the current user's registry by reflecting over its public fields:
 * strings are stored as they are and every other field as JSON text. LoadSettings starts from a
 * default instance and fills only the fields that have a stored value, so missing entries keep
 * their defaults. SaveSettings writes each field and removes the stored value of any field that is
 * null.
 */
using Lanmeria.Libs.Utils;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace TI
{
    /// <summary>
    /// Reads and writes the workstation settings under HKCU\SOFTWARE\LanmeRia\TI. Each public field
    /// of TIClientSettings maps to one registry value of the same name.
    /// </summary>
    public class TIClientSettingsLoader
    {

        /// <summary>
        /// The field names serve as the registry value names, so renaming a field leaves its stored
        /// value unread.
        /// </summary>
        public class TIClientSettings
        {
            public string WorkplaceID;
            public ModeOnline_Check modeOnline_Check;
            public Kartendaten_Filter kartendaten_Filter;
            public EAUSignPreview_Filter eausignpreview_Filter;
            public ERPSignPreview_Filter erpsignpreview_Filter;
        }


        public static TIClientSettings LoadSettings()
        {
            TIClientSettings ret = new TIClientSettings();
            try {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\LanmeRia\TI\",false))
                if (regKey != null) {
                    // Any exception ends the loop and is swallowed, so the caller gets the
                    // settings filled up to that point and never an error. For example, malformed
                    // JSON leaves that field and every field after it in reflection order at their
                    // defaults.
                    foreach (var field in typeof(TIClientSettings).GetFields()) {
                        var value = regKey.GetValue(field.Name);
                        if (value != null) {
                            if (field.FieldType != typeof(string)) {
                                if (field.FieldType == typeof(ModeOnline_Check)) {
                                    ModeOnline_Check oevalue = JsonConvert.DeserializeObject<ModeOnline_Check>(value.ToString());
                                    field.SetValue(ret, oevalue);
                                } else if (field.FieldType == typeof(Kartendaten_Filter)) {
                                    Kartendaten_Filter oevalue = JsonConvert.DeserializeObject<Kartendaten_Filter>(value.ToString());
                                    field.SetValue(ret, oevalue);
                                } else if (field.FieldType == typeof(EAUSignPreview_Filter)) {
                                    EAUSignPreview_Filter oevalue = JsonConvert.DeserializeObject<EAUSignPreview_Filter>(value.ToString());
                                    field.SetValue(ret, oevalue);
                                } else if (field.FieldType == typeof(ERPSignPreview_Filter)) {
                                    ERPSignPreview_Filter oevalue = JsonConvert.DeserializeObject<ERPSignPreview_Filter>(value.ToString());
                                    field.SetValue(ret, oevalue);
                                } else {
                                    var oevalue = JsonConvert.DeserializeObject(value.ToString());
                                    field.SetValue(ret, oevalue);
                                }
                            } else {
                                // A string field receives the raw registry object, which must be a
                                // string for SetValue to accept it.
                                field.SetValue(ret, value);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) {
                //unbehandelt
            }

            return ret;
        }

        public static bool SaveSettings(TIClientSettings tIClientSettings)
        {
            try {
                RegistryKey regKey = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\LanmeRia\TI\",true);
                if (regKey != null) {
                    var fields = typeof(TIClientSettings).GetFields();

                    // TypeNameHandling.All embeds $type metadata naming the .NET type in the
                    // stored JSON.
                    JsonSerializerSettings js = new JsonSerializerSettings {
                        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All
                    };

                    foreach (var field in fields) {
                        var value = field.GetValue(tIClientSettings);
                        if (value != null) {
                            if (field.FieldType != typeof(string)) {
                                regKey.SetValue(field.Name, JsonConvert.SerializeObject(value, js));
                            } else {
                                regKey.SetValue(field.Name, value);
                            }
                        } else {
                            // Passing false makes deleting an absent value a no-op instead of an
                            // exception.
                            regKey.DeleteValue(field.Name, false);
                        }
                    }
                    regKey.Close();
                    // True is returned only after every field was written; any exception yields
                    // false.
                    return true;
                }
            }
            catch (Exception ex) {
                //sollte nicht vorkommen
            }
            return false;
        }
    }
}
