using UnityEngine;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

//Script that connects to forum database to check whether the login
//sent is one found in the database.
public class NetworkValidation_ : MonoBehaviour
{
	private static NetworkValidation_ main;
	private static string url = "https://forum.example/bb/vuser.php";
	private static string url2 = "https://forum.example/bb/vuser4.php";
	private string uname;
	private string pwd;
	private bool hasValidated;
	private bool valid;
	WWW www;

	//Stores the forum login name and password.
	public void Setup(string uname, string pwd){
		NetworkValidation_.main = this;
		this.uname = uname;
		this.pwd = pwd;
		this.valid = false;
	}

	public static string GetForumName(){
		return main.uname;
	}

	public string rot(char[] s,int amt)
	{
		for (int a = 0; a < s.Length; a++)
		{
			if (s [a] <= 'Z' && s [a] >= 'A')
				s [a] = (char)((s [a] - 'A' + amt) % 26 + 'A');
			if (s [a] <= 'z' && s [a] >= 'a')
				s [a] = (char)((s [a] - 'a' + amt) % 26 + 'a');
		}
		return new string(s);
	}

	//Connects and, on the value recieved,
	//changes hasValidated and valid variables accordingly.
	public IEnumerator Validate2 ()
	{
		//calls url expecting PHP page's output with uname and pwd as GET variables.
		www = new WWW (url2+"?uname="+WWW.EscapeURL(uname.ToLower())+"&pwd="+WWW.EscapeURL(rot(pwd.ToCharArray(),13)));
		float waitTime = Time.time;
		while (!www.isDone) {
			Debug.Log ("Waiting for validation");
			if(Time.time > waitTime + 10){
				Debug.Log("Could not connect to user database");
				yield break;
			}
			
			yield return null;
		}
		
		//resume when page has loaded
		yield return www;

		Debug.Log ("Validation complete: error? "+(www.error!=null));

		if (www.text == GetHash ("No such user")) {
			Debug.Log ("User not even found in database (nevermind the password)");
		}

		if(www.error==null){ //did it work?
			valid = IsValid(www.text);

			if(!valid && www.text == GetHash ("User " + uname.ToLower () + " found, wrong password")){
				Debug.Log ("User found, incorrect password");
			}

			Debug.Log("Setting hasValidated to true");
			hasValidated = true;
		}
		else{ //This shows up if the URL was not available
			Debug.Log(www.error);
		}		
	}
	//END FUNCTION
	
	public IEnumerator Validate ()
	{
		hasValidated = false;

		//calls url expecting PHP page's output with uname and pwd as GET variables.
		www = new WWW (url+"?uname="+WWW.EscapeURL(uname)+"&pwd="+WWW.EscapeURL(GetHash(pwd)));
		float waitTime = Time.time;
		while (!www.isDone) {
			if(Time.time > waitTime + 10){
				Debug.Log("Could not connect to user database");
				yield break;
			}
			
			yield return null;
		}
		
		//resume when page has loaded
		yield return www;

		if(www.error==null){
			hasValidated = true;
			Debug.Log (www.text);
		}
		else{ //This shows up if the URL was not available
			Debug.Log("Could not connect to user database");
			Debug.Log(www.error);
		}		
	}
	//END FUNCTION

	public bool HasValidated(){
		return hasValidated;
	}

	//Compares output to well-formatted string.
	private bool IsValid(string d){
		return d == GetHash("User "+uname.ToLower ()+" does exist");
	}

	public bool IsValid(){
		return valid;
	}

	private static string GetHash(string input)
	{
	    MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
	    byte[] data = md5Hasher.ComputeHash(Encoding.Default.GetBytes(input));
	    StringBuilder sBuilder = new StringBuilder();
	    for (int i = 0; i < data.Length; i++)
	    {
	        sBuilder.Append(data[i].ToString("X2"));
	    }
	    return sBuilder.ToString().ToLower();
	}
}
