

/*
 * Supplies the app's fixed palette as RGB values, with alpha left at its default of fully opaque.
 * Each property builds a new Color on every read. A caller that changes the returned object
 * through its public setters therefore doesn't alter what later reads or other callers receive.
 * Nothing is shared between reads.
 */
namespace Alnetor.Core.Services.UserInterface
{
    public class Color
    {
        /// <summary>
        /// Channel values are stored exactly as given, and nothing here limits them to 0 to 255.
        /// </summary>
        public Color(int red, int green, int blue, int alpha = 255)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Alpha = alpha;
        }

        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        public int Alpha { get; set; }
    }

    /// <summary>
    /// All colors are literal triples. Several properties repeat the same one, such as the title
    /// bar text and the enabled button text. Callers outside the assembly reach the class only
    /// through the interface.
    /// </summary>
    class ColorProviderService : IColorProviderService
    {
        public Color StandardBlue { get { return new Color(0, 28, 44); } }
        public Color White { get { return new Color(255, 255, 255); } }
        public Color LightGray { get { return new Color(200, 200, 200); } }
        public Color MediumLightGray { get { return new Color(220, 222, 224); } }
        public Color DarkGray { get { return new Color(130, 130, 130); } }
        public Color ErrorBackground { get { return new Color(255, 0, 0); } }

		public Color ScreenBackground { get { return new Color(243, 243, 243); } }
        public Color DisabledButton { get { return new Color(90, 90, 90); } }

        public Color TitleBarTextColor { get { return new Color(3, 216, 255); } }

		public Color SideBarButtonTextNormal { get { return new Color (154, 154, 154); } }
        public Color SideBarButtonTextSelected { get { return new Color(32, 50, 102); } }
		public Color SideBarButtonTextSelected2 { get { return new Color(0,0,0); } }


		public Color EnabledButtonTextColor { get { return new Color(3,216,255);} }
		public Color DisabledButtonTextColor { get { return new Color(154,154,154);} }

        public Color WarningTextColor { get { return new Color(255, 120, 0); }}

		public Color WarningButtonBackGroundColor{ get{ return new Color (255, 120, 0);} }
		/// <summary>
		/// Returns White, so it stays in step with that property's value.
		/// </summary>
		public Color WarningButtonTextColor{ get { return this.White;} }
   }
}
