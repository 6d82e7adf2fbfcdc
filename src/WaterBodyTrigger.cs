/*
 * Splits space at the trigger's origin along its local right axis: a negative offset is the left
 * bank, and zero or positive is the right bank.
 */
using UnityEngine;

public class WaterBodyTrigger : MonoBehaviour
{
	public RiverBank leftBank;
	public RiverBank rightBank;
	public bool leftBankBlocked;
	public bool rightBankBlocked;

	public RiverBank GetBank(Vector3 position)
	{
		if(Vector3.Dot(position - transform.position, transform.right) < 0)
		{
			return leftBank;
		}
		else
		{
			return rightBank;
		}
	}
}
