/*
 * Base class that links a purchase implementation to the GoeCasinoPurchase screen. UpdateInfo
 * delegates to the implementation by default.
 */
using UnityEngine;

public class GoeCasinoPurchaseFunction {

	protected BriterenCasinoPurchaseImplementation impl;
	protected GoeCasinoPurchase CasinoPurchase;

	public GoeCasinoPurchaseFunction(BriterenCasinoPurchaseImplementation _impl, GoeCasinoPurchase _purchase) {
		impl = _impl;
		CasinoPurchase = _purchase;
	}
	
	public virtual void UpdateInfo() {
		impl.UpdateInfo();
	}
}
