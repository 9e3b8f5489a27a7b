using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyVersion(VelocityAnalysisPanelWPF.AssemblyInfo.VersionString)]
[assembly: AssemblyInformationalVersion(VelocityAnalysisPanelWPF.AssemblyInfo.VersionString)]
[assembly: AssemblyCompany(VelocityAnalysisPanelWPF.AssemblyInfo.CompanyName)]
[assembly: AssemblyProduct(VelocityAnalysisPanelWPF.AssemblyInfo.ApplicationName)]

namespace VelocityAnalysisPanelWPF
{
    // Application level strings
    public class AssemblyInfo
    {
        public const string ApplicationName = @"Examplegen Sequencing Analysis Viewer";
        public const string CompanyName = @"Examplegen";
        public const string RegistryKeyName = @"Ralnedex";
        public const string VersionString = @"1.11.1";
        public const string BuildDateString = @"9/1/2015 8:30:01 AM";
    }
}

namespace VelocityAnalysisPanelWPF.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VelocityAnalysisPanelWPF.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}

namespace VelocityAnalysisPanelWPF.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool RalnedexUseOnly {
            get {
                return ((bool)(this["RalnedexUseOnly"]));
            }
            set {
                this["RalnedexUseOnly"] = value;
            }
        }
    }
}
