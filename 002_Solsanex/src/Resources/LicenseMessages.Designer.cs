namespace Resources {
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Класс сгенерирован с помощью такого инструмента, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ресурсов .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LicenseMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LicenseMessages() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager(typeof(LicenseMessages));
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

        internal static string EvaluationExpired {
            get {
                return ResourceManager.GetString("EvaluationExpired", resourceCulture);
            }
        }
        
        internal static string EvaluationPeriodIsExpired {
            get {
                return ResourceManager.GetString("EvaluationPeriodIsExpired", resourceCulture);
            }
        }
        
        internal static string EvaluationVersion {
            get {
                return ResourceManager.GetString("EvaluationVersion", resourceCulture);
            }
        }
        
        internal static string ExpiresOn {
            get {
                return ResourceManager.GetString("ExpiresOn", resourceCulture);
            }
        }
        
        internal static string FullVersion {
            get {
                return ResourceManager.GetString("FullVersion", resourceCulture);
            }
        }
        
        internal static string LibraryVersion {
            get {
                return ResourceManager.GetString("LibraryVersion", resourceCulture);
            }
        }
        
        internal static string LicensedTo {
            get {
                return ResourceManager.GetString("LicensedTo", resourceCulture);
            }
        }
        
        internal static string LicenseIsExpired {
            get {
                return ResourceManager.GetString("LicenseIsExpired", resourceCulture);
            }
        }
        
        internal static string LicenseIsNotValid {
            get {
                return ResourceManager.GetString("LicenseIsNotValid", resourceCulture);
            }
        }
        
        internal static string LicenseIsNotValidForThisBuild {
            get {
                return ResourceManager.GetString("LicenseIsNotValidForThisBuild", resourceCulture);
            }
        }
        
        internal static string TrialVersion {
            get {
                return ResourceManager.GetString("TrialVersion", resourceCulture);
            }
        }
    }
}
