/*
 * Reference-counted input lock shared by every instance through a static counter. The first Lock
 * shows the "Lock" object and disables input, and the matching last Unlock hides it and enables
 * input again.
 */
using UnityEngine;

public class Locking : MonoBehaviour
{
	/// <summary>
	/// Each Lock must be paired with one Unlock; the counter is shared across instances and scenes.
	/// </summary>
	private static int lockCounter = 0;
	private GameObject objLock;
	private InputController inputController;
	private bool inputControllerExist = false;

	void Start()
	{
		GameObject controllerObject = GameObject.Find("model_input");
		objLock = GameObject.Find("Lock");

		if (controllerObject != null)
		{
			inputController = controllerObject.GetComponent<InputController>();
			inputControllerExist = true;
		}
	}

	public void Lock()
	{
		if (lockCounter == 0)
		{
			objLock.SetActive(true);
			
			if(inputControllerExist)
			{
				inputController.SetEnabled(false);
			}
		}
		
		lockCounter++;
	}

	public void Unlock()
	{
		lockCounter--;
		
		if (lockCounter == 0)
		{
			objLock.SetActive(false);

			if(inputControllerExist)
			{
				inputController.SetEnabled(true);
			}	
		}
	}
}
