using System.ComponentModel;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    /// <summary>
    /// App fonts; the description is the font file under the fonts assets folder.
    /// </summary>
    public enum Fonts
    {
        [Description("Montserrat-Bold.ttf")]
        MontserratBold,
        [Description("Montserrat-Light.ttf")]
        MontserratLight,
        [Description("Montserrat-Regular.ttf")]
        MontserratRegular,
        [Description("Roboto-Light.ttf")]
        RobotoLight,
        [Description("Roboto-Medium.ttf")]
        RobotoMedium,
        [Description("Roboto-Regular.ttf")]
        RobotoRegular
    }
}
