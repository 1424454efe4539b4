using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SelectablesPlatformDependency : MonoBehaviour
{
    public List<PlatformType> activeInPlatforms;
    public List<Selectable> selectables;
    public List<Selectable> selectablesDependent;

    void OnEnable()
    {
        EnableCorrectObject();
    }

    private void EnableCorrectObject()
    {

        bool activeFound = false;

        //Recorre y evalua todas las plataformas que tienes configuradas, y si alguna sale como verdadera
        //Se guardara la variable "activeFound" como true
        foreach (PlatformType platform in activeInPlatforms)
        {
            switch (platform)
            {
                case PlatformType.steam:
                    activeFound = true;
                    break;
                case PlatformType.nSwitch:
                    break;
                case PlatformType.xbox:
                    break;
                case PlatformType.ps:
                    break;
            }
        }


        for (int i = 0; i < selectablesDependent.Count; i++)
        {
            //Si no hay ninguna plataforma activa
            //Se reorganizará la navegabilidad por el array selectablesDependent
            if(activeFound == false)
            {
                //Recorre los selectbles depedientes para acomodar la navegación
                //Si un selectable apunta al dependiente deberá apuntar al siguiente de este en la lista
                //Si el dependiente apunta a otro selectable este deberá seguir apuntando al mismo.
                //Esto crea un reacomodo de navegación siempre con relación a la lista de selectables dependientes
                for (int j = 0; j < selectables.Count; j++)
                {
                    if(selectables[j].nextDown == selectablesDependent[i])
                    {
                        selectables[j].nextDown = selectablesDependent[i].nextDown;
                    }

                    if (selectables[j].nextLeft == selectablesDependent[i])
                    {
                        selectables[j].nextLeft = selectablesDependent[i].nextLeft;
                    }

                    if (selectables[j].nextRight == selectablesDependent[i])
                    {
                        selectables[j].nextRight = selectablesDependent[i].nextRight;
                    }

                    if (selectables[j].nextUp == selectablesDependent[i])
                    {
                        selectables[j].nextUp = selectablesDependent[i].nextUp;
                    }
                }
            }

            //Dependiendo de las plataformas activas se activaran o desactivaran los selectables dependendientes.
            //Se recuera que esta activado por default
            selectablesDependent[i].gameObject.SetActive(activeFound);
        }


        //recorre los dependientes para encontrar un Exit  y activarlo
        for (int i = 0; i < selectablesDependent.Count; i++)
        {
            if(selectablesDependent[i].name == "Exit")
            {
                selectablesDependent[i].gameObject.SetActive(true);
                selectables[0].nextUp = selectablesDependent[i];
                selectablesDependent[i].nextDown = selectables[0];
                selectables[2].nextDown = selectablesDependent[i];
                selectablesDependent[i].nextUp = selectables[2];
            }
        }
    }
}
