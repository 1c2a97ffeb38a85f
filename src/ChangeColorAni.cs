/*
 * Its Start, Update and changeColor methods all have empty bodies, so the component does nothing.
 */
using UnityEngine;

public class ChangeColorAni : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }

    private void changeColor()
    {
    }
}
