/*
 * Forwards trigger contacts to Drive.Instance: entering calls BlockMovement with this collider's
 * CarSide and then BumpCar, and leaving calls UnBlockMovement.
 */
using UnityEngine;

public class BumpCollider : MonoBehaviour
{
    public enum CarSides
    {
        Left,
        Right
    }

    public CarSides CarSide;

    private void OnTriggerEnter(Collider other)
    {
        Drive.Instance.BlockMovement(CarSide);
        Drive.Instance.BumpCar();
    }

    private void OnTriggerExit(Collider other)
    {
        Drive.Instance.UnBlockMovement();
    }
}
