/*
 * Recycles particle effects so a play does not always need a fresh instance. Start builds one free
 * list per effect type and fills each with ten inactive copies of its serialized prefab. Play pops
 * the newest free instance, or instantiates another when that list is empty. It then activates the
 * instance, moves it to the effect depth, starts it and records it as active. When an effect
 * finishes, FX.Stop calls Destroy, which hides it, drops it from the active list and pushes it
 * back under the type it carries.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Digger
{
    public class FXPool : MonoSingleton<FXPool>
    {
        [SerializeField]
        GameObject _soilDestroyFX;
        [SerializeField]
        GameObject _rockDestroyFX;
        [SerializeField]
        GameObject _iceDestroyFX;
        [SerializeField]
        GameObject _exploidFX;

        /// <summary>
        /// Only four types get a list in Start; any other type, such as EFXType.Unknown, makes the
        /// lookups in Play and Destroy throw KeyNotFoundException.
        /// </summary>
        Dictionary<EFXType,List<FX>> _pool = new Dictionary<EFXType, List<FX>>();
        List<FX> _activedFX = new List<FX>();
        void Start()
        {
            _pool[EFXType.SoilDestroy] = new List<FX>();
            _pool[EFXType.IceDestroy] = new List<FX>();
            _pool[EFXType.RockDestroy] = new List<FX>();
            _pool[EFXType.Exploid] = new List<FX>();
             Pregenerate(10);
        }

        /// <summary>
        /// Adds number instances per type on top of what each list already holds, and needs the
        /// lists that Start creates.
        /// </summary>
        public void Pregenerate(int number)
        {
            PregenerateImp(_pool[EFXType.SoilDestroy], _soilDestroyFX, number,EFXType.SoilDestroy);
            PregenerateImp(_pool[EFXType.IceDestroy], _iceDestroyFX, number, EFXType.IceDestroy);
            PregenerateImp(_pool[EFXType.RockDestroy], _rockDestroyFX, number, EFXType.RockDestroy);
            PregenerateImp(_pool[EFXType.Exploid], _exploidFX, number, EFXType.Exploid);
        }

        void PregenerateImp(List<FX> list,GameObject prefab,int number,EFXType type)
        {
            for (int i = 0; i < number; i++)
            {
                GameObject fx_go = GameObject.Instantiate(prefab);
                FX fx = fx_go.GetComponent<FX>();
                fx.SetType(type);
                // Each copy is tagged with its type and hidden before being stored, so a pooled
                // effect stays inactive until Play.
                fx_go.SetActive(false);
                list.Add(fx);
            }
        }

        public void Play(Vector3 position,EFXType type)
        {
            List<FX> type_pool = _pool[type];
            FX fx = null;
            if (type_pool.Count > 0)
            {
                // Taking from the end keeps RemoveAt from shifting the list.
                fx = type_pool[type_pool.Count - 1];
                type_pool.RemoveAt(type_pool.Count - 1);
            }
            else
            {
                GameObject prefab = null;
                switch (type)
                {
                    case EFXType.Exploid:
                        prefab = _exploidFX;
                        break;
                    case EFXType.RockDestroy:
                        prefab = _rockDestroyFX;
                        break;
                    case EFXType.IceDestroy:
                        prefab = _iceDestroyFX;
                        break;
                    case EFXType.SoilDestroy:
                        prefab = _soilDestroyFX;
                        break;
                }
                GameObject newObj = GameObject.Instantiate(prefab);
                fx = newObj.GetComponent<FX>();
                fx.SetType(type);
            }
            fx.gameObject.SetActive(true);
            // Only z is replaced; the caller's vector is a copy, so its own z is untouched.
            position.z = Depth._FX_DEPTH;
            fx.gameObject.transform.position = position;
            fx.Play();
            _activedFX.Add(fx);
        }

        public void Destroy(FX fx)
        {
            fx.gameObject.SetActive(false);
            _activedFX.Remove(fx);
            _pool[fx.GetType()].Add(fx);
        }

        /// <summary>
        /// Walks the list backwards, since an effect that finishes here removes itself from it.
        /// </summary>
        public void UpdateFX()
        {
            for(int i=_activedFX.Count-1;i>=0;i--)
            {
                FX f = _activedFX[i];
                f.UpdateFX();
            }
        }
    }
}
