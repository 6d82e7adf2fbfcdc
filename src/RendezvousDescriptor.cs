/*
 * Subclass of Rendezvous that adds only an empty constructor.
 */
using UnityEngine;

public class RendezvousDescriptor : Rendezvous
{
    public RendezvousDescriptor()
    {
    }
}
