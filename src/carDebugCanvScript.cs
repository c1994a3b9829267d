/*
 * Writes the car's speed, fuel, distance, gear, engine rpm and temperature into Text fields every
 * frame, showing dashes when the tank or engine is absent.
 */
using UnityEngine;
using UnityEngine.UI;

public class carDebugCanvScript : MonoBehaviour
{
    public carscript car;
    public Text Tsteer, Tkmh,TTank, TDistance, Thandbrake, Tbrake, Tclutch, Tthrottle, Tgear, TmotorRpm, Ttemp;

    void Update()
    {
        // The zero-padded format rounds and pads, e.g. a speed of 7.6 shows "008".
        Tkmh.text = string.Format("{0:000}", car.speed);
        if (car.Tank != null)
            TTank.text = string.Format("{0:00.0000}/{1:00} l", car.Tank.F.GetAmount(), car.Tank.F.maxC);
        else
            TTank.text = "---- l";
        TDistance.text = string.Format("{0:000.000} km", car.distance);

        // gear
        switch (car.gear)
        {
            // Gears -1 to 6 map to R, N and 1 to 6; any other value leaves the previous text.
            case -1:
                Tgear.text = "R";
                break;
            case 0:
                Tgear.text = "N";
                break;
            case 1:
                Tgear.text = "1";
                break;
            case 2:
                Tgear.text = "2";
                break;
            case 3:
                Tgear.text = "3";
                break;
            case 4:
                Tgear.text = "4";
                break;
            case 5:
                Tgear.text = "5";
                break;
            case 6:
                Tgear.text = "6";
                break;
        }

        // Without an engine, placeholders are shown and the method returns before reading rpm or
        // temperature.
        if (car.Engine == null)
        {
            TmotorRpm.text = "----";
            Ttemp.text = "---";
            return;
        }
        TmotorRpm.text = string.Format("{0:0000}", car.Engine.rpm);
        Ttemp.text = string.Format("{0:0.00}", car.Engine.temp);
    }
}
