/*
 * Checks the balloon line a text box prints for one, two and three arguments. A missing title
 * becomes empty and a missing icon becomes 0, while Critical gives 3.
 */
using System.Windows.Forms;
using Xunit;

namespace NorroRel.Windows.Forms.Tests
{
	public class TextBoxTests
	{
		[Fact]
		public void ShowBalloonShowsMessageTitleAndIcon()
		{
			using (Form form = new Form())
			{
				TextBox textBox = new TextBox();
				form.Controls.Add(textBox);
				form.Show();

				string[] lines = Tray.Capture(() =>
				{
					textBox.ShowBalloon("Name is required");
					textBox.ShowBalloon("Too long", "Name");
					// The accented character checks that non-ASCII text reaches the balloon
					// unchanged.
					textBox.ShowBalloon("Not a number: é", "Age", BalloonIcon.Critical);
				});

				Assert.Equal(new[]
				{
					"edit balloon title \"\" text \"Name is required\" icon 0",
					"edit balloon title \"Name\" text \"Too long\" icon 0",
					"edit balloon title \"Age\" text \"Not a number: é\" icon 3"
				}, lines);
			}
		}
	}
}
