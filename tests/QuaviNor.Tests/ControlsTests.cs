/*
 * Checks the custom controls' properties in isolation, calling their mouse handlers by reflection
 * through Helpers.Call instead of sending real input.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using QuaviNor.Windows.Forms;
using Xunit;

namespace QuaviNor.Tests
{
    public class ControlsTests
    {
        [Fact]
        public void SliderPositionClampsAndIsLeftAloneWhileDragged()
        {
            // Positions outside 10..50 are clamped: 99 becomes 50 and -3 becomes 10.
            yySlider slider = new yySlider { Minimum = 10, Maximum = 50 };
            slider.Position = 99;
            Assert.Equal(50, slider.Position);
            slider.Position = -3;
            Assert.Equal(10, slider.Position);

            // While the left button is down the slider ignores programmatic positions, so 30 is
            // dropped and 10 stays until Slider_MouseUp.
            Helpers.Call(slider, "Slider_MouseDown", slider, new MouseEventArgs(MouseButtons.Left, 1, 2, 1, 0));
            slider.Position = 30;
            Assert.Equal(10, slider.Position);
            Helpers.Call(slider, "Slider_MouseUp", slider, new MouseEventArgs(MouseButtons.Left, 1, 2, 1, 0));
            slider.Position = 30;
            Assert.Equal(30, slider.Position);
        }

        [Fact]
        public void ButtonStateThreeDisablesAndTypeIgnoresValuesOutOfRange()
        {
            // Type 3 sizes the button to 40 by 25; types 14 and -1 are later ignored, leaving 3.
            yyButton button = new yyButton { yyButtonType = 3 };
            Assert.Equal(new System.Drawing.Size(40, 25), button.ClientSize);
            button.yyButtonState = 3;
            Assert.False(button.Enabled);
            button.yyButtonState = 2;
            Assert.True(button.Enabled);
            button.yyButtonType = 14;
            button.yyButtonType = -1;
            Assert.Equal(3, button.yyButtonType);
        }

        [Fact]
        public void SevenSegmentShowsTheTimeSetFromAnotherThread()
        {
            SevenSegment display = new SevenSegment();
            // (3600 + 61) s plus 5000000 ticks is 1 h 1 min 1.5 s, so Text reads 01:01:01.5. The
            // control has no handle yet, so the setter posts no Invalidate from the other thread.
            Thread setter = new Thread(() => display.SetValue = (3600 + 61) * 10000000L + 5000000);
            setter.Start();
            setter.Join();
            Assert.Equal("01:01:01.5", display.Text);
        }
    }
}
