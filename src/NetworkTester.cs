/*
 * Holds connectivity test settings for Photon: a server port, a NAT host filter flag, a connection
 * tester switch and public IP probing state.
 */
using UnityEngine;

//sample network connectivity utility for unity3D implementation of photon
public class NetworkTester : Photon.MonoBehaviour 
{
    private int serverPort = 38038;

    //user-specified options.
    private bool ignoreNATHosts = false;    //if true, do not show hosts that fail NAT check
    public bool doConnectionTester = false;

    // probing server public IP; in some cases (maybe not enough STUN servers or NAT punchthrough) this is necessary to succeed.
    private bool doneProbingPublicIP;
}
