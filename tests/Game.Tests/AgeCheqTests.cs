using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

public class AgeCheqTests : EngineTest
{
	// A player under 13 sends the parent's e-mail through the mail server, then types an unknown PIN, which is not
	// recognized, and the PIN that the parent authorised, which opens the login screen. No frame runs while a
	// connection check of the age check or the login would call the web services, which this test does not start:
	// they are stopped.
	[Fact]
	public void UnderThirteenMailsTheParentAndAnAuthorisedPinOpensTheLogin()
	{
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		Engine.Frames(200);
		Directory.CreateDirectory(Path.GetDirectoryName(AgeCheqBridge.ParentsFile));
		File.WriteAllLines(AgeCheqBridge.ParentsFile, new[] { "3307", "4821 authorized" });
		Assert.True(Engine.Click("Log In"));
		Engine.Frame();
		AgeCheqScreens ageCheq = Object.FindObjectOfType<AgeCheqScreens>();
		ageCheq.StopAllCoroutines();

		Assert.True(Engine.Click(ageCheq.monthDropdown.allItems[0]));
		Assert.True(Engine.Click(ageCheq.yearDropdown.allItems[8]));
		Engine.Type("dateField 1");
		Assert.True(Engine.Click("submitAgeButton"));
		Assert.True(ageCheq.under13Screen.activeInHierarchy);
		Engine.Type("parentEmailField parent@example.org");
		Assert.True(Engine.Click("sendEmailButton"));
		ageCheq.StopAllCoroutines();
		Assert.True(ageCheq.emailSentDialog.activeInHierarchy);
		string mail = File.ReadAllText(Directory.GetFiles(MailServer.Folder, "*.eml").Single());
		Assert.Contains("To: parent@example.org", mail);
		Assert.Contains("Subject: " + ageCheq.parentEmailSubject, mail);

		Assert.True(Engine.Click("toPinScreenButton"));
		Engine.Type("pinScreenPinField 1111");
		Assert.True(Engine.Click("pinScreenSubmitButton"));
		Engine.Frame();
		Assert.True(ageCheq.pinNotRecognizedScreen.activeInHierarchy);
		Engine.Type("pinNotRecognizedPinField 4821");
		Assert.True(Engine.Click("pinNotRecognizedSubmitButton"));
		Engine.Frame();
		Assert.False(ageCheq.ageCheqRoot.activeSelf);
		Assert.True(Object.FindObjectOfType<CombuLoginAndRegister>().loginScreen.activeSelf);
		Assert.Equal("4821", PlayerPrefs.GetString("agecheq_pin"));
		Assert.Empty(Engine.Exceptions);
	}
}
