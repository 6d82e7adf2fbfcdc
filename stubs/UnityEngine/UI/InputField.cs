// Stand-in for UnityEngine.UI.InputField: the text that the scripts read and the start program's `type` command sets.
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public enum ContentType
		{
			Standard = 0,
			Password = 7,
		}

		string m_text = "";

		public string text
		{
			get { return m_text; }
			set { m_text = value ?? ""; }
		}

		public ContentType contentType { get; set; }
	}
}
