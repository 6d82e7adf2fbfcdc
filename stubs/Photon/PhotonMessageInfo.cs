// Stand-in for PUN's PhotonMessageInfo: passed to RPCs, OnPhotonInstantiate and OnPhotonSerializeView; the scripts read nothing from it.
public struct PhotonMessageInfo
{
}
