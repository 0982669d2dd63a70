/*
 * Finds or creates the object tagged GameManager and returns its component of type T, adding one
 * only when none exists, so repeated calls share one instance.
 */
using UnityEngine;

public static class SingletonScriptGenerator {

    public static T Create<T>() where T : Component {
        GameObject _gm = GameObject.FindWithTag( "GameManager" );
        if( _gm == null ) {
            _gm = new GameObject( "GameManager" );
            _gm.tag = "GameManager";
        }

        T _gmComponent = _gm.GetComponent<T>();

        if( _gmComponent == null ) {
            _gmComponent = _gm.AddComponent<T>();
        } else {
            // The existing component is still returned; the warning is the only effect.
            Debug.LogWarningFormat( "Can't have two instances of {0}", typeof(T) );
        }

        return _gmComponent;
	}
}
