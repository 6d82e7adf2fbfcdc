// Stand-in for PUN's PhotonTargets: who runs an RPC.
public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered
}
