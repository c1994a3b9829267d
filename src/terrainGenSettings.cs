/*
 * Turns a global position into a terrain height and a biome colour from seeded, layered noise, or
 * from mapSetting.imageMapLoad when one is set. FStart must run before any sampling: it seeds
 * every noiseSetting from one Random built from the map seed, in a fixed order, so the same map
 * seed reproduces the same terrain. Height adds up terrainNoises and then blends toward POI
 * alignment heights and toward the nearest road bone. Biome packs four weights into a Color, which
 * the GetBiomeInt overloads turn into an integer class.
 */
using System.Collections.Generic;
using UnityEngine;

public class terrainGenSettings : MonoBehaviour
{
    public mapSettingScript mapSetting;

    /// <summary>
    /// Height range that maps the snow weight in the blue channel from 0 to 1.
    /// </summary>
    public double snowMinHeight;
    public double snowMaxHeight;
    public noiseSetting snowHeightNoise;

    [System.Serializable]
    public struct noiseSetting
    {
        [Header("Set In Inspector")]
        public NoiseFunction nf;
        public bool inverse;
        public float freq;
        public float ampl;
        public float coverage;
        public float transition;
        public int octaves;
        public float lacunarity;
        public float persistence;
        [Header("Do not set")]
        public int iseed;
        public double dseed;
        public float min;
        public float max;

        /// <summary>
        /// The integer and double seeds are added together and used as the middle coordinate of the
        /// 3D noise, so each layer reads a different slice of it.
        /// </summary>
        public void FStart(int _seed)
        {
            System.Random r = new System.Random(_seed);
            iseed = r.Next(-1000000, 100000);
            dseed = r.NextDouble();

            max = 1f - coverage;
            min = max - transition; 
        }

        public double Noise(Vector3d _gpos)
        {
            // A zero frequency returns 1, which makes a disabled noise neutral when it is used as
            // a multiplier.
            if (freq == 0)
            {
                return 1;
            }

            double result = 0;
            double f = 1;
            double a = 1;

            // Runs octaves + 1 times, so octaves 0 still gives one layer.
            for (int i = 0; i <= octaves; i++)
            {
                result += NoOctaveNoise(_gpos, f, a);
                f *= lacunarity;
                a *= persistence;
            }

            return result;
        }

        public double NoOctaveNoise(Vector3d _gpos, double _f, double _a)
        {
            // Coordinates are divided by freq·_f, so with lacunarity above 1 each later octave
            // samples a coarser scale. The raw noise, taken as -1..1, is moved to 0..1 and then
            // rescaled between min and max.
            double result = Mathd.InverseLerp(min, max, (NoiseS3D.Noise(_gpos.x / (freq * _f), iseed + dseed, _gpos.z / (freq * _f)) + 1) * 0.5);

            switch (nf)
            {
                case NoiseFunction.def:
                    break;
                case NoiseFunction.sin:
                    // S-curve: inputs 0, 0.5 and 1 give sin values of -1, 0 and 1, which become 0,
                    // 0.5 and 1.
                    result = Mathd.Sin(Mathd.Lerp(4.7123895, 1.5707965, result)) * 0.5 + 0.5;
                    break;
                case NoiseFunction.invSqr:
                    // Example: 0.75 becomes 1 - √0.25 = 0.5; the ends 0 and 1 are kept.
                    result = -Mathd.Sqrt((-result) + 1.0) + 1.0;
                    break;
                default:
                    break;
            }

            if (inverse)
            {
                result = 1.0 - result;
            }

            return result * (ampl * _a);
        }
    }

    public enum NoiseFunction
    {
        def,
        sin,
        invSqr
    }

    [System.Serializable]
    public struct Noises
    {
        public noiseSetting maskNoise;

        public noiseSetting deformNoiseDir;
        public noiseSetting deformNoiseStr;

        public noiseSetting[] noises;

        /// <summary>
        /// Scratch values overwritten on every Noise call.
        /// </summary>
        public double r;
        public double d;
        public double s;

        /// <summary>
        /// The sample point is pushed sideways by a strength-noise distance in a direction-noise
        /// angle of 0 to 2π, the layers are summed there, and the sum is scaled by the mask noise.
        /// </summary>
        public double Noise(Vector3d _gpos)
        {
            r = 0;
            if (deformNoiseDir.freq != 0)
            {
                d = deformNoiseDir.Noise(_gpos) * Mathd.PI * 2;
                s = deformNoiseStr.Noise(_gpos);

                _gpos.x += Mathd.Cos(d) * s;
                _gpos.z += Mathd.Sin(d) * s;
            }

            for (int i = 0; i < noises.Length; i++)
            {
                r += noises[i].Noise(_gpos);
            }

            return r * maskNoise.Noise(_gpos);
        }
    }

    public Noises[] terrainNoises;
    public Noises[] biomeNoises;

    /// <summary>
    /// Each Next call fixes one seed, so adding, removing or reordering noise entries changes the
    /// seeds of every entry after it.
    /// </summary>
    public void FStart(mapSettingScript _setting)
    {
        mapSetting = _setting;

        System.Random _random = new System.Random(_setting.seed);

        snowHeightNoise.FStart(_random.Next(int.MinValue, int.MaxValue));

        for (int i = 0; i < terrainNoises.Length; i++)
        {
            terrainNoises[i].maskNoise.FStart(_random.Next(int.MinValue, int.MaxValue));

            terrainNoises[i].deformNoiseDir.FStart(_random.Next(int.MinValue, int.MaxValue));
            terrainNoises[i].deformNoiseStr.FStart(_random.Next(int.MinValue, int.MaxValue));

            for (int i2 = 0; i2 < terrainNoises[i].noises.Length; i2++)
            {
                terrainNoises[i].noises[i2].FStart(_random.Next(int.MinValue, int.MaxValue));
            }
        }

        for (int i = 0; i < biomeNoises.Length; i++)
        {
            biomeNoises[i].maskNoise.FStart(_random.Next(int.MinValue, int.MaxValue));

            biomeNoises[i].deformNoiseDir.FStart(_random.Next(int.MinValue, int.MaxValue));
            biomeNoises[i].deformNoiseStr.FStart(_random.Next(int.MinValue, int.MaxValue));

            for (int i2 = 0; i2 < biomeNoises[i].noises.Length; i2++)
            {
                biomeNoises[i].noises[i2].FStart(_random.Next(int.MinValue, int.MaxValue));
            }
        }
    }

    public Color Biome(Vector3d _gpos)
    {
        return Biome(_gpos, Height(_gpos));
    }

    public Color Biome(Vector3d _gpos, double _height)
    {
        Color _color;

        if (mapSetting.imageMapLoad != null)
        {
            _color = mapSetting.imageMapLoad.Texture(_gpos);
        }
        else
        {
            // Without an image map, biomeNoises needs at least four entries, one for each colour
            // channel.
            _color.r = Mathf.Clamp((float)biomeNoises[0].Noise(_gpos), 0, 1);
            _color.g = Mathf.Clamp((float)biomeNoises[1].Noise(_gpos), 0, 1);
            // Snow is the larger of the height-driven weight, shifted by noise, and the third
            // biome noise.
            _color.b = Mathf.Clamp((float)Mathd.Max(Mathd.InverseLerp(snowMinHeight, snowMaxHeight, _height + snowHeightNoise.Noise(_gpos)), biomeNoises[2].Noise(_gpos)), 0, 1);
            _color.a = Mathf.Clamp((float)biomeNoises[3].Noise(_gpos), 0, 1);
        }

        return _color;
    }

    /// <summary>
    /// Snow is checked first: b 0.5 with r 0.9 still returns 1.
    /// </summary>
    public int GetBiomeInt(Color _color)
    {
        if (_color.b > 0.33)
        {
            return 1;
        }
        else if (_color.r > 0.33)
        {
            return 0;
        }
        else
        {
            return 2;
        }
    }

    public int GetBiomeIntNoSnow(Color _color)
    {
        if (_color.r > 0.33)
        {
            return 0;
        }
        else
        {
            return 2;
        }
    }

    public static int GetFirstBiomeInt(Vector3 _upos)
    {
        return GetFirstBiomeInt(mainscript.GlobalFromUnityPos(_upos));
    }

    /// <summary>
    /// Falls back to 0 when there is no current map or it has no settings.
    /// </summary>
    public static int GetFirstBiomeInt(Vector3d _gpos)
    {
        if (menuhandler.s.currentMainMap != null && menuhandler.s.currentMainMap.terrainGenSettings != null && menuhandler.s.currentMainMap.terrainGenSettings.Count > 0)
            return menuhandler.s.currentMainMap.terrainGenSettings[0].GetBiomeInt(_gpos);
        return 0;
    }

    public int GetBiomeInt(Vector3d _gpos)
    {
        return GetBiomeInt(Biome(_gpos));
    }

    public int GetBiomeIntNoSnow(Vector3d _gpos)
    {
        return GetBiomeIntNoSnow(Biome(_gpos));
    }

    public int GetBiomeInt(Vector3d _gpos, double _height)
    {
        return GetBiomeInt(Biome(_gpos, _height));
    }

    public static double GetFirstHeight(Vector3d _gpos)
    {
        if (menuhandler.s.currentMainMap != null && menuhandler.s.currentMainMap.terrainGenSettings != null && menuhandler.s.currentMainMap.terrainGenSettings.Count > 0)
            return menuhandler.s.currentMainMap.terrainGenSettings[0].Height(_gpos);
        return 0;
    }

    public double Height(Vector3d _gpos)
    {
        return Height(_gpos, null, null);
    }

    public double Height(Vector3d _gpos, List<roadGenScript.roadClass> _roadlist)
    {
        return Height(_gpos, _roadlist, null);
    }

    public double Height(Vector3d _gpos, List<poiGenScript.poiClass> _poiList)
    {
        return Height(_gpos, null, _poiList);
    }

    /// <summary>
    /// An image map replaces the noise sum, but POI and road blending still apply to it.
    /// </summary>
    public double Height(Vector3d _gpos, List<roadGenScript.roadClass> _roadlist, List<poiGenScript.poiClass> _poiList)
    {
        double _value = 0;

        if (mapSetting.imageMapLoad != null)
        {
            _value = mapSetting.imageMapLoad.Height(_gpos);
        }
        else
        {
            for (int i = 0; i < terrainNoises.Length; i++)
            {
                _value += terrainNoises[i].Noise(_gpos);
            }
        }


        if (_poiList != null && _poiList.Count > 0)
        {
            poiGenScript.terrainAlignValueClass tav = poiGenScript.TerrainAlignsValue(_gpos, _poiList);

            if (tav != null && tav.lerp != 0)
            {
                _value = Mathd.Lerp(_value, tav.height, tav.lerp);
            }
        }

        if (_roadlist != null && _roadlist.Count > 0)
        {
            Vector3d roadPoint;
            roadGenScript.roadClass rc = roadGenScript.NearestPointOnRoadBone(_gpos, _roadlist, out roadPoint);

            if (rc != null)
            {
                Vector3d _gpos2 = roadPoint;
                _gpos2.y = _gpos.y;
                // Distance is horizontal, because the road point's y is replaced by the sample's
                // y.
                double _dist = (_gpos2 - _gpos).magnitude;

                float _mind = rc.terrainAlignMinDist;
                float _maxd = rc.terrainAlignMaxDist;

                // A point exactly on the bone (distance 0) takes the full road height.
                if (_dist != double.MaxValue)
                {
                    // The distance runs from maxd to mind through a sine curve. Halfway gives sin
                    // 0, so the height is lerped halfway, at mind the weight is 1 and at maxd it
                    // is 0. 0.01745329 converts degrees to radians.
                    double _lerp = Mathd.InverseLerp(-1, 1, Mathd.Sin(Mathd.Lerp(-90d, 90d, Mathd.InverseLerp(_maxd, _mind, _dist)) * 0.01745329));
                    _value = Mathd.Lerp(_value, roadPoint.y, _lerp);
                }
            }
        }

        return _value;
    }

    public Vector3 UnityPosAt(Vector3 _upos)
    {
        return UnityPosAt(mainscript.GlobalFromUnityPos(_upos));
    }

    /// <summary>
    /// Uses the plain height, without road or POI blending.
    /// </summary>
    public Vector3 UnityPosAt(Vector3d _gpos)
    {
        _gpos.y = Height(_gpos);

        return mainscript.UnityPosFromGlobal(_gpos);
    }
}
