using UnityEngine;

/// <summary>
/// Button handler that sends the user to the product website.
/// </summary>
public class AboutWindow : PopupBase
{
	/** Opens the product website upon button click */
	public void OpenWebsite()
	{
		// The platform opens this URL outside the application.
		Application.OpenURL("http://www.product-site.example");
	}
}
