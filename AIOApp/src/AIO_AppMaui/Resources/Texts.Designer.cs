namespace AIO_AppMaui.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Texts {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Texts() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AIO_AppMaui.Resources.Texts", typeof(Texts).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string activation_success {
            get {
                return ResourceManager.GetString("activation_success", resourceCulture);
            }
        }
        
        public static string alert_cancel {
            get {
                return ResourceManager.GetString("alert_cancel", resourceCulture);
            }
        }
        
        public static string alert_confirm {
            get {
                return ResourceManager.GetString("alert_confirm", resourceCulture);
            }
        }
        
        public static string alert_error {
            get {
                return ResourceManager.GetString("alert_error", resourceCulture);
            }
        }
        
        public static string alert_message {
            get {
                return ResourceManager.GetString("alert_message", resourceCulture);
            }
        }
        
        public static string alert_ok {
            get {
                return ResourceManager.GetString("alert_ok", resourceCulture);
            }
        }
        
        public static string alert_success {
            get {
                return ResourceManager.GetString("alert_success", resourceCulture);
            }
        }
        
        public static string alert_yes {
            get {
                return ResourceManager.GetString("alert_yes", resourceCulture);
            }
        }
        
        public static string alter_apply {
            get {
                return ResourceManager.GetString("alter_apply", resourceCulture);
            }
        }
        
        public static string alter_css {
            get {
                return ResourceManager.GetString("alter_css", resourceCulture);
            }
        }
        
        public static string alter_icon {
            get {
                return ResourceManager.GetString("alter_icon", resourceCulture);
            }
        }
        
        public static string alter_impressum {
            get {
                return ResourceManager.GetString("alter_impressum", resourceCulture);
            }
        }
        
        public static string confirm_delete {
            get {
                return ResourceManager.GetString("confirm_delete", resourceCulture);
            }
        }
        
        public static string creation_existingDB {
            get {
                return ResourceManager.GetString("creation_existingDB", resourceCulture);
            }
        }
        
        public static string creation_overflow {
            get {
                return ResourceManager.GetString("creation_overflow", resourceCulture);
            }
        }
        
        public static string creation_success {
            get {
                return ResourceManager.GetString("creation_success", resourceCulture);
            }
        }
        
        public static string creation_underflow {
            get {
                return ResourceManager.GetString("creation_underflow", resourceCulture);
            }
        }
        
        public static string dbselection_add {
            get {
                return ResourceManager.GetString("dbselection_add", resourceCulture);
            }
        }
        
        public static string dbselection_alter {
            get {
                return ResourceManager.GetString("dbselection_alter", resourceCulture);
            }
        }
        
        public static string dbselection_apply {
            get {
                return ResourceManager.GetString("dbselection_apply", resourceCulture);
            }
        }
        
        public static string dbselection_delete {
            get {
                return ResourceManager.GetString("dbselection_delete", resourceCulture);
            }
        }
        
        public static string dbselection_disable {
            get {
                return ResourceManager.GetString("dbselection_disable", resourceCulture);
            }
        }
        
        public static string dbselection_enable {
            get {
                return ResourceManager.GetString("dbselection_enable", resourceCulture);
            }
        }
        
        public static string dbselection_impressum {
            get {
                return ResourceManager.GetString("dbselection_impressum", resourceCulture);
            }
        }
        
        public static string dbselection_title {
            get {
                return ResourceManager.GetString("dbselection_title", resourceCulture);
            }
        }
        
        public static string dl_ActiveDL {
            get {
                return ResourceManager.GetString("dl_ActiveDL", resourceCulture);
            }
        }
        
        public static string dl_nothingActive {
            get {
                return ResourceManager.GetString("dl_nothingActive", resourceCulture);
            }
        }
        
        public static string dl_waiting {
            get {
                return ResourceManager.GetString("dl_waiting", resourceCulture);
            }
        }
        
        public static string download_downloading {
            get {
                return ResourceManager.GetString("download_downloading", resourceCulture);
            }
        }
        
        public static string error_2ndConnection {
            get {
                return ResourceManager.GetString("error_2ndConnection", resourceCulture);
            }
        }
        
        public static string error_connection {
            get {
                return ResourceManager.GetString("error_connection", resourceCulture);
            }
        }
        
        public static string error_dl {
            get {
                return ResourceManager.GetString("error_dl", resourceCulture);
            }
        }
        
        public static string error_dlnetwork {
            get {
                return ResourceManager.GetString("error_dlnetwork", resourceCulture);
            }
        }
        
        public static string error_dlstart {
            get {
                return ResourceManager.GetString("error_dlstart", resourceCulture);
            }
        }
        
        public static string error_duplicatedb {
            get {
                return ResourceManager.GetString("error_duplicatedb", resourceCulture);
            }
        }
        
        public static string error_empty {
            get {
                return ResourceManager.GetString("error_empty", resourceCulture);
            }
        }
        
        public static string error_format {
            get {
                return ResourceManager.GetString("error_format", resourceCulture);
            }
        }
        
        public static string error_generic {
            get {
                return ResourceManager.GetString("error_generic", resourceCulture);
            }
        }
        
        public static string error_import {
            get {
                return ResourceManager.GetString("error_import", resourceCulture);
            }
        }
        
        public static string error_import_lic {
            get {
                return ResourceManager.GetString("error_import_lic", resourceCulture);
            }
        }
        
        public static string error_impressum {
            get {
                return ResourceManager.GetString("error_impressum", resourceCulture);
            }
        }
        
        public static string error_invalid {
            get {
                return ResourceManager.GetString("error_invalid", resourceCulture);
            }
        }
        
        public static string error_lanSelection {
            get {
                return ResourceManager.GetString("error_lanSelection", resourceCulture);
            }
        }
        
        public static string error_link {
            get {
                return ResourceManager.GetString("error_link", resourceCulture);
            }
        }
        
        public static string error_noActiveDB {
            get {
                return ResourceManager.GetString("error_noActiveDB", resourceCulture);
            }
        }
        
        public static string error_noCsvEntries {
            get {
                return ResourceManager.GetString("error_noCsvEntries", resourceCulture);
            }
        }
        
        public static string error_noDbInApp {
            get {
                return ResourceManager.GetString("error_noDbInApp", resourceCulture);
            }
        }
        
        public static string error_noResults {
            get {
                return ResourceManager.GetString("error_noResults", resourceCulture);
            }
        }
        
        public static string error_serialstart {
            get {
                return ResourceManager.GetString("error_serialstart", resourceCulture);
            }
        }
        
        public static string error_underflow {
            get {
                return ResourceManager.GetString("error_underflow", resourceCulture);
            }
        }
        
        public static string format_css {
            get {
                return ResourceManager.GetString("format_css", resourceCulture);
            }
        }
        
        public static string format_html {
            get {
                return ResourceManager.GetString("format_html", resourceCulture);
            }
        }
        
        public static string help_url_droidphone {
            get {
                return ResourceManager.GetString("help_url_droidphone", resourceCulture);
            }
        }
        
        public static string help_url_droidtablet {
            get {
                return ResourceManager.GetString("help_url_droidtablet", resourceCulture);
            }
        }
        
        public static string help_url_ipad {
            get {
                return ResourceManager.GetString("help_url_ipad", resourceCulture);
            }
        }
        
        public static string help_url_iphone {
            get {
                return ResourceManager.GetString("help_url_iphone", resourceCulture);
            }
        }
        
        public static string history_empty {
            get {
                return ResourceManager.GetString("history_empty", resourceCulture);
            }
        }
        
        public static string import_create {
            get {
                return ResourceManager.GetString("import_create", resourceCulture);
            }
        }
        
        public static string import_css {
            get {
                return ResourceManager.GetString("import_css", resourceCulture);
            }
        }
        
        public static string import_csv {
            get {
                return ResourceManager.GetString("import_csv", resourceCulture);
            }
        }
        
        public static string import_dbname {
            get {
                return ResourceManager.GetString("import_dbname", resourceCulture);
            }
        }
        
        public static string import_encoding {
            get {
                return ResourceManager.GetString("import_encoding", resourceCulture);
            }
        }
        
        public static string import_html {
            get {
                return ResourceManager.GetString("import_html", resourceCulture);
            }
        }
        
        public static string import_icon {
            get {
                return ResourceManager.GetString("import_icon", resourceCulture);
            }
        }
        
        public static string import_Languages {
            get {
                return ResourceManager.GetString("import_Languages", resourceCulture);
            }
        }
        
        public static string import_noFile {
            get {
                return ResourceManager.GetString("import_noFile", resourceCulture);
            }
        }
        
        public static string import_optional {
            get {
                return ResourceManager.GetString("import_optional", resourceCulture);
            }
        }
        
        public static string import_select {
            get {
                return ResourceManager.GetString("import_select", resourceCulture);
            }
        }
        
        public static string import_selectedFile {
            get {
                return ResourceManager.GetString("import_selectedFile", resourceCulture);
            }
        }
        
        public static string import_srcLang {
            get {
                return ResourceManager.GetString("import_srcLang", resourceCulture);
            }
        }
        
        public static string import_TabTitle {
            get {
                return ResourceManager.GetString("import_TabTitle", resourceCulture);
            }
        }
        
        public static string import_tarLang {
            get {
                return ResourceManager.GetString("import_tarLang", resourceCulture);
            }
        }
        
        public static string import_title {
            get {
                return ResourceManager.GetString("import_title", resourceCulture);
            }
        }
        
        public static string landing_own {
            get {
                return ResourceManager.GetString("landing_own", resourceCulture);
            }
        }
        
        public static string landing_shop {
            get {
                return ResourceManager.GetString("landing_shop", resourceCulture);
            }
        }
        
        public static string language_filter {
            get {
                return ResourceManager.GetString("language_filter", resourceCulture);
            }
        }
        
        public static string languageselection_apply {
            get {
                return ResourceManager.GetString("languageselection_apply", resourceCulture);
            }
        }
        
        public static string languageselection_success_title {
            get {
                return ResourceManager.GetString("languageselection_success_title", resourceCulture);
            }
        }
        
        public static string languageselection_title {
            get {
                return ResourceManager.GetString("languageselection_title", resourceCulture);
            }
        }
        
        public static string menu_help {
            get {
                return ResourceManager.GetString("menu_help", resourceCulture);
            }
        }
        
        public static string menu_history {
            get {
                return ResourceManager.GetString("menu_history", resourceCulture);
            }
        }
        
        public static string menu_impressum {
            get {
                return ResourceManager.GetString("menu_impressum", resourceCulture);
            }
        }
        
        public static string menu_previous {
            get {
                return ResourceManager.GetString("menu_previous", resourceCulture);
            }
        }
        
        public static string menu_settings {
            get {
                return ResourceManager.GetString("menu_settings", resourceCulture);
            }
        }
        
        public static string offlineImport_Reset {
            get {
                return ResourceManager.GetString("offlineImport_Reset", resourceCulture);
            }
        }
        
        public static string offlineImport_Title {
            get {
                return ResourceManager.GetString("offlineImport_Title", resourceCulture);
            }
        }
        
        public static string offlineImport_Unlock {
            get {
                return ResourceManager.GetString("offlineImport_Unlock", resourceCulture);
            }
        }
        
        public static string offlineImport_UnlockLbl {
            get {
                return ResourceManager.GetString("offlineImport_UnlockLbl", resourceCulture);
            }
        }
        
        public static string offlineRegister_Activate {
            get {
                return ResourceManager.GetString("offlineRegister_Activate", resourceCulture);
            }
        }
        
        public static string offlineRegister_Hw {
            get {
                return ResourceManager.GetString("offlineRegister_Hw", resourceCulture);
            }
        }
        
        public static string offlineRegister_Pre {
            get {
                return ResourceManager.GetString("offlineRegister_Pre", resourceCulture);
            }
        }
        
        public static string offlineRegister_ZIP {
            get {
                return ResourceManager.GetString("offlineRegister_ZIP", resourceCulture);
            }
        }
        
        public static string offlineRegister_ZipError {
            get {
                return ResourceManager.GetString("offlineRegister_ZipError", resourceCulture);
            }
        }
        
        public static string placeholder_noFile {
            get {
                return ResourceManager.GetString("placeholder_noFile", resourceCulture);
            }
        }
        
        public static string search_clipboard {
            get {
                return ResourceManager.GetString("search_clipboard", resourceCulture);
            }
        }
        
        public static string search_mode {
            get {
                return ResourceManager.GetString("search_mode", resourceCulture);
            }
        }
        
        public static string search_placeholder {
            get {
                return ResourceManager.GetString("search_placeholder", resourceCulture);
            }
        }
        
        public static string settings_and {
            get {
                return ResourceManager.GetString("settings_and", resourceCulture);
            }
        }
        
        public static string settings_or {
            get {
                return ResourceManager.GetString("settings_or", resourceCulture);
            }
        }
        
        public static string settings_phrase {
            get {
                return ResourceManager.GetString("settings_phrase", resourceCulture);
            }
        }
        
        public static string shop_buydl {
            get {
                return ResourceManager.GetString("shop_buydl", resourceCulture);
            }
        }
        
        public static string shop_dl {
            get {
                return ResourceManager.GetString("shop_dl", resourceCulture);
            }
        }
        
        public static string shop_download {
            get {
                return ResourceManager.GetString("shop_download", resourceCulture);
            }
        }
        
        public static string shop_restore {
            get {
                return ResourceManager.GetString("shop_restore", resourceCulture);
            }
        }
        
        public static string shop_restore_dl {
            get {
                return ResourceManager.GetString("shop_restore_dl", resourceCulture);
            }
        }
        
        public static string shop_restore_error {
            get {
                return ResourceManager.GetString("shop_restore_error", resourceCulture);
            }
        }
        
        public static string shop_searchDicts {
            get {
                return ResourceManager.GetString("shop_searchDicts", resourceCulture);
            }
        }
        
        public static string shop_title {
            get {
                return ResourceManager.GetString("shop_title", resourceCulture);
            }
        }
        
        public static string test {
            get {
                return ResourceManager.GetString("test", resourceCulture);
            }
        }
        
        public static string trial_activate {
            get {
                return ResourceManager.GetString("trial_activate", resourceCulture);
            }
        }
        
        public static string trial_buy {
            get {
                return ResourceManager.GetString("trial_buy", resourceCulture);
            }
        }
        
        public static string trial_entry {
            get {
                return ResourceManager.GetString("trial_entry", resourceCulture);
            }
        }
        
        public static string trial_listtitle {
            get {
                return ResourceManager.GetString("trial_listtitle", resourceCulture);
            }
        }
        
        public static string trial_listtitle2 {
            get {
                return ResourceManager.GetString("trial_listtitle2", resourceCulture);
            }
        }
        
        public static string trial_nodaily {
            get {
                return ResourceManager.GetString("trial_nodaily", resourceCulture);
            }
        }
        
        public static string trial_over {
            get {
                return ResourceManager.GetString("trial_over", resourceCulture);
            }
        }
        
        public static string trial_remaining {
            get {
                return ResourceManager.GetString("trial_remaining", resourceCulture);
            }
        }
        
        public static string trial_title {
            get {
                return ResourceManager.GetString("trial_title", resourceCulture);
            }
        }
    }
}
