/*
 * Named circle colours, each carrying its hex colour string in a Description attribute, so code
 * that reads the attribute can turn a member into a colour; the values run from Blue at 0 to
 * BabyPink at 8.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace BELLERA.BRIRITRO.TaskFlow.Core
{
    public enum CircleColors
    {
        [DescriptionAttribute("#1097D9")]
        Blue,
        [DescriptionAttribute("#00B149")]
        Green,
        [DescriptionAttribute("#FFC107")]
        Yellow,
        [DescriptionAttribute("#FF4949")]
        Pink,
        [DescriptionAttribute("#009688")]
        Teal,
        [DescriptionAttribute("#5064AA")]
        Indigo,
        [DescriptionAttribute("#E35726")]
        Orange,
        [DescriptionAttribute("#1257ec")]
        RoyalBlue,
        [DescriptionAttribute("#f78acb")]
        BabyPink
    }
}
