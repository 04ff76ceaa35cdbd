/*
 * Draws the bend of a cart's body where it passes through a street connection, as two sprite lines
 * meeting at the connection point. Initialize must run first: it parents this vertex under the
 * cart body and creates both lines under a separate parent transform. Spawn places the three
 * points, and the enable, disable and light callbacks all route through SetLinesActive, which
 * keeps the lines hidden unless the vertex is spawned and the body's light state is not OFF.
 * OnMyCartDied destroys both lines and nulls the array, after which SetLinesActive does nothing.
 */
using UnityEngine;

public class CartBodyVertex : MonoBehaviour
{
	private const float LINES_WIDTH = 3f;
	
	private SpriteLine[] spriteLines;
	
	private bool isSpawned;
	public bool IsSpawned { get { return isSpawned; } }
	
	private Vector2[] linePoints;
	private Cart cartRef;
	private CartBody cartBodyRef;
	private StreetConnection myConnection;
	public StreetConnection MyConnection { get { return myConnection; } }


	public void Initialize( Cart _cartRef, CartBody _cartBodyRef, Transform _bodyLineParentTF ) 
	{
		cartRef = _cartRef;
		cartBodyRef = _cartBodyRef;
		
		transform.SetParent( cartBodyRef.transform );
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		
		gameObject.name = "CartBodyVertex";
		
		linePoints = new Vector2[3];
		// Three points make two segments, and the middle point, the connection itself, is shared
		// by both lines.
		spriteLines = new SpriteLine[2];
		spriteLines[0] = new GameObject().AddComponent<SpriteLine>();
		spriteLines[1] = new GameObject().AddComponent<SpriteLine>();
		spriteLines[0].gameObject.name = "CartBodyVertexLine0";
		spriteLines[1].gameObject.name = "CartBodyVertexLine1";
		// The lines are not children of this vertex, so activating or deactivating it does not
		// toggle them; OnEnable and OnDisable set their visibility explicitly instead.
		spriteLines[0].transform.SetParent( _bodyLineParentTF );
		spriteLines[1].transform.SetParent( _bodyLineParentTF );
		spriteLines[0].Initialize();
		spriteLines[1].Initialize();
		
		spriteLines[0].SetThickness( LINES_WIDTH );
		spriteLines[1].SetThickness( LINES_WIDTH );
	}

//----- STUFF -------------------------------------------------------

	public void Spawn( StreetConnection _myConnection, int dirToCon, int dirFromCon ) 
	{
		myConnection = _myConnection;
		
		// isSpawned must be true before SetActive, because OnEnable runs inside SetActive and
		// SetLinesActive hides the lines while isSpawned is false.
		isSpawned = true;
		gameObject.SetActive(true);
		
		// The buffer is 10% more than the joint radius, divided by each street's length to become
		// a loc fraction on that street, e.g. buffer 1.1 on a street of length 11 gives 0.1.
		float buffer = cartRef.JointRadius * 1.1f;
		float locBuffer = buffer / myConnection.Street.Length;
		float otherLocBuffer = buffer / myConnection.OtherStreet.Length;
		
		linePoints[0] = myConnection.Street.GetPosWorldFromLoc( Mathf.Min( 1, Mathf.Max( 0, myConnection.Loc - locBuffer*dirToCon )) );
		linePoints[1] = (Vector2)( new Vector3( myConnection.PosWorld().x, myConnection.PosWorld().y, 0 ) );
		linePoints[2] = myConnection.OtherStreet.GetPosWorldFromLoc( Mathf.Min( 1, Mathf.Max( 0, myConnection.OtherLoc - otherLocBuffer*dirFromCon )) );
		spriteLines[0].SetStartAndEndPos( linePoints[0], linePoints[1] );
		spriteLines[1].SetStartAndEndPos( linePoints[1], linePoints[2] );
	}

	public void Unspawn() 
	{
		myConnection = null;
		
		isSpawned = false;
		gameObject.SetActive(false);
	}
	
	public void SetLineColor( Color _color )
	{
		spriteLines[0].SetColor( _color );
		spriteLines[1].SetColor( _color );
	}
	
	private void OnEnable()
	{
		SetLinesActive( true );
	}
	private void OnDisable()
	{
		SetLinesActive( false );
	}
	
	public void OnLightOff()
	{
		SetLinesActive( false );
	}
	public void OnLightUp()
	{
		SetLinesActive( true );
	}

	public void OnMyCartDied()
	{
		Destroy( spriteLines[0].gameObject );
		Destroy( spriteLines[1].gameObject );
		spriteLines = null;
	}

	private void SetLinesActive( bool _isActive )
	{
		if ( spriteLines == null )
			return;
		
		// turn lines off when unspawned or when the body is unlit
		if ( !isSpawned || cartBodyRef.LightUpState == LightUpStates.OFF )
		{
			_isActive = false;
		}
		
		spriteLines[0].IsVisible = _isActive;
		spriteLines[1].IsVisible = _isActive;
	}

//----- STUFF END ---------------------------------------------
}
