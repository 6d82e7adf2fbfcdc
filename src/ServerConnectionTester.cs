/*
 * Exposes status fields and an entry point for a server connectivity test. StillTesting always
 * returns false and TestConnectionAndSetNAT has an empty body, so the public fields keep whatever
 * values the inspector or other code gives them.
 */
using UnityEngine;
using System;

public class ServerConnectionTester : Photon.MonoBehaviour
{
	private int serverPort = 38038;
	
	public String statusString = string.Empty;
	public ConnectionTesterStatus natCapable;			// will be tested
	public bool serverOK;								// will be set depending on full connectivity
	public bool skipTest;
	private bool ignoreNATHosts;
	public bool doneProbingPublicIP;					// when the public IP address is being tested

	//Returns true while the gui still wants to show up.
	public bool StillTesting(){
		return false; //These test results are being ignored because there is no server for them
	}
	
	public void TestConnectionAndSetNAT(bool retest, GameType gtype)
	{
	}
}
