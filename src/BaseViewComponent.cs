/*
 * Base for view components that fetch their named mediator from the facade, creating one if
 * needed, and bind themselves to it.
 */
using UnityEngine;
using PureMVC.Interfaces;
using PureMVC.Patterns;

public class BaseViewComponent : MonoBehaviour {

	protected BaseMediator _mediator;

    private void OnDestroy()
    {
        _mediator = null;
    }

	protected BaseMediator _createMediator<T>( string name ) where T:BaseMediator, new()
	{
	
		// An existing mediator is reused and repointed at this component rather than duplicated.
		BaseMediator mediator = (T)Facade.Instance.RetrieveMediator( name );
		if ( mediator == null )
		{
			mediator = new T();
			mediator.init(name, this);
		}
		else
		{
			mediator.ViewComponent = this;
		}
	
		return mediator;
	}
}
