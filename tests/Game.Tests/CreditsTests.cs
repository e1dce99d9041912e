// The credits screen writes its lines as text meshes; a line with its own colour gets it as rich text.
using UnityEngine;
using Xunit;

public class CreditsTests : GameTest
{
	[Fact]
	public void CreditLinesAreWrittenWithTheirOwnColour()
	{
		// The setup gives the generator every object it reads: a scroll parent under the credits
		// object, a back button with a sprite border and a textured renderer, a background
		// renderer and a font.
		CreditsGenerator credits = Make("Credits", go => {
			CreditsGenerator c = go.AddComponent<CreditsGenerator>();
			c.scrollElements = new GameObject("Scroll").transform;
			c.scrollElements.parent = go.transform;
			GameObject back = new GameObject("Back");
			back.AddComponent<exSpriteBorder>();
			back.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(2, 2);
			c.backButton = back.AddComponent<SpriteBorderButton>();
			c.backgroundRenderer = go.AddComponent<MeshRenderer>();
			c.defaultFont = new Font();
			c.generateInExecution = true;
			// Only the second line overrides its colour, so (1, 0.5, 0, 1) is expected back as the
			// tag FF8000ff around its text, while the first line stays plain text.
			c.content = new[] {
				new CreditsGenerator.CreditsLineContent { text = "Thanks" },
				new CreditsGenerator.CreditsLineContent { text = "Team", overrideDefaultColor = true, color = new Color(1f, 0.5f, 0f, 1f) },
			};
		}).GetComponent<CreditsGenerator>();
		Loop.Step(Frame);

		// The assertions expect the text meshes in the same order as content.
		TextMesh[] lines = credits.scrollElements.GetComponentsInChildren<TextMesh>();
		Assert.Equal("Thanks", lines[0].text);
		Assert.Equal("<color=#FF8000ff>Team</color>", lines[1].text);
	}
}
