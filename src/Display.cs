/*
 * Each frame writes the chicken speed and aim sensitivity modifiers, rounded to two decimals with
 * midpoints away from zero, into a rich-text label naming their keys.
 */
using TMPro;
using UnityEngine;

public class Display : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _textMesh;

    void Update()
    {
        _textMesh.SetText("Velocidade Galinha (teclas <color=#EA855B>7</color> e <color=#EA855B>8</color>): <color=#90FF7F>x" + System.Math.Round(ChickenBehaviour.moveSpeedModifier, 2, System.MidpointRounding.AwayFromZero) +
        "</color>\nSensibilidade Mira (teclas <color=#EA855B>9</color> e <color=#EA855B>0</color>): <color=#90FF7F>x" + System.Math.Round(Look.sensitivityModifier, 2, System.MidpointRounding.AwayFromZero) + "</color>");
    }
}
