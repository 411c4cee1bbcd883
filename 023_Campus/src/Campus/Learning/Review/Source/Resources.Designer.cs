namespace Campus.Learning.Review {
	/// <summary>
	///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
	/// </summary>
	// Этот класс создан автоматически классом StronglyTypedResourceBuilder
	// с помощью такого средства, как ResGen или Visual Studio.
	// Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
	// с параметром /str или перестройте свой проект VS.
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
		///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Campus.Learning.Review.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		internal static string Control {
			get {
				return ResourceManager.GetString("Control", resourceCulture);
			}
		}
		
		internal static string CriteriaMark {
			get {
				return ResourceManager.GetString("CriteriaMark", resourceCulture);
			}
		}
		
		internal static string CriteriaRow {
			get {
				return ResourceManager.GetString("CriteriaRow", resourceCulture);
			}
		}
		
		internal static string DelictOption {
			get {
				return ResourceManager.GetString("DelictOption", resourceCulture);
			}
		}
		
		internal static string GoodAdviceRow {
			get {
				return ResourceManager.GetString("GoodAdviceRow", resourceCulture);
			}
		}
		
		internal static string Marks {
			get {
				return ResourceManager.GetString("Marks", resourceCulture);
			}
		}

		internal static string ReviewTab {
			get {
				return ResourceManager.GetString("ReviewTab", resourceCulture);
			}
		}
		
		internal static string Startup {
			get {
				return ResourceManager.GetString("Startup", resourceCulture);
			}
		}
		
		internal static string Style {
			get {
				return ResourceManager.GetString("Style", resourceCulture);
			}
		}
	}
}
