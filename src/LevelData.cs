/*
 * Holds one level's serializable prop lists, player start, progress flags and placement, and
 * derives the level's rectangles and border walls from them. SetInternalBounds builds local bounds
 * from street endpoints and link positions, then derives boundsLocalMinSize and boundsLocalFlush.
 * ModifyBoundsFlushToMeetLevel trims the flush rectangle against a neighbour.
 * ResetWallSegmentsFromBoundsLocalFlush turns the flush edges into one wall span per side.
 * SubtractFromWallSegmentsFromLevel cuts each neighbour's span out of the matching side. Every
 * Global rectangle is the local one shifted by absolutePos, so all of them move whenever
 * absolutePos changes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class LevelData
{
    // Prop Data Lists
    public CoverupChannelData[] 		coverupChannelDatas;		// array of Channels of Coverups
    /// <summary>
    /// Always 6 entries, each a new object, after ClearAllPropDataLists.
    /// </summary>
    public MovingStreetChannelData[] 	movingStreetChannelDatas;	// array of Channels of MovingStreets

    public List<BombData> 				bombDatas;
    public List<CameraEffectZoneData> 	cameraEffectZoneDatas;
    public List<CartEchoData> 			cartEchoDatas;
    public List<CartEchoSpawnerData> 	cartEchoSpawnerDatas;
    public List<CartEchoSpawnerSwitchData> cartEchoSpawnerSwitchDatas;
    public List<CartTeleporterData> 	cartTeleporterDatas;
    public List<ChallengeModeCheckpointData> challengeModeCheckpointDatas;
    public List<CoverupData> 			coverupDatas;
    public List<CoverupLockData> 		coverupLockDatas;
    public List<EnemyData> 				enemyDatas;
    public List<EnemyGateData> 			enemyGateDatas;
    public List<FastTravelSpotData> 	fastTravelSpotDatas;
    public List<IntersectionLockData>	intersectionLockDatas;
    public List<IntersectionSwitchData> intersectionSwitchDatas;
    public List<LengtherData> 			lengtherDatas;
    public List<MovingStreetData> 		movingStreetDatas;
    public List<OneWayStreetData> 		oneWayStreetDatas;
    public List<OneWayStreetReverserData> oneWayStreetReverserDatas;
    public List<PadkeyData> 			padkeyDatas;
    public List<PadlockData> 			padlockDatas;
    public PlayerStartData 				playerStartData;
    /// <summary>
    /// ClearAllPropDataLists does not create this one, so it stays null until something assigns it.
    /// </summary>
    public PlayerStartData 				playerBStartData;
    public List<ProgressGateData> 		progressGateDatas;
    public List<RateGameLocerData> 		rateGameLocerDatas;
    public List<StarData> 				starDatas;
    public List<StreetData> 			streetDatas;
    public List<StreetFlipperData> 		streetFlipperDatas;
    public List<WorldWarpData> 			worldWarpDatas;

	// BGDials
	public BGDialsData					bgDialsData;

	// PlayerPrefs-backed
	public bool 						hasPlayerBeenHere = false;
	public bool 						hasPlayerPassedThroughMe = false;
	public bool							isConnectedToStart = false;
	public bool							isOnlyVisibleInGameplay = false;
	public bool							isSecretLevel = false;
	public bool							isOneWayStreetsDirReversed = false;
	public float 						timeSpentInLevel = 0f;
	public float 						timeSpentInLevelBeforeCollectedStar = 0f;

	// search algorithm
	public bool 						WasUsedInSearchAlgorithm { get; set; }


	// file-backed properties
	public Rect 						boundsLocal;				// this Level's bounds, based off its proper absolutePos
	/// <summary>
	/// Starts as a copy of boundsLocalMinSize and is then shrunk or grown only by
	/// ModifyBoundsFlushToMeetLevel.
	/// </summary>
	public Rect 						boundsLocalFlush;			// this Level's bounds compared to Levels we share a border with; no overlap
	public Rect 						boundsLocalMinSize;			// this Level's bounds, compared with absoluteMinSize
	/// <summary>
	/// Built only from street, one-way street and moving street endpoints, with no link positions,
	/// then padded by one square on each side.
	/// </summary>
	public Rect 						boundsLocalWithoutSegueStreets;

	public string 						levelKey;					// internal level filename

	public string						LevelKey {
		get {
			return levelKey;
		}
	}

	public string 						songName = string.Empty;
	public string						SongName {
		get {
			return songName;
		}
	}

	public int 							designerFlag;

	public int							DesignerFlag {
		get {
			return designerFlag;
		}
	}

	public int 							worldIndex;
	public int							WorldIndex {
		get {
			return worldIndex;
		}
	}

	/// <summary>
	/// SetAbsolutePos always stores this rounded to even coordinates.
	/// </summary>
	public Vector2						absolutePos;			// top-left corner of the level's upper-left-most square
	public Vector2						AbsolutePos {
		get {
			return absolutePos;
		}
	}

	private Vector2 					posWorld;				// this Level's proper Vector2 from searchDict
	public Vector2						PosWorld {
		get {
			return posWorld;
		}
	}

	public float                        oneWayStreetsPushDir = 1.0f;

	/// <summary>
	/// Each Vector2 is a (start, end) span in global coordinates along its side: x values for T and
	/// B, y values for R and L. These stay null until ResetWallSegmentsFromBoundsLocalFlush runs.
	/// </summary>
	public List<Vector2> 				wallSegmentsT;
	public List<Vector2> 				wallSegmentsR;
	public List<Vector2> 				wallSegmentsB;
	public List<Vector2> 				wallSegmentsL;


	/// <summary>
	/// Calls ClearAllPropDataLists so that every list and channel array is non-null before loading
	/// fills them.
	/// </summary>
	public LevelData ( int _worldIndex, string _key  )
	{
		// set defaults
		worldIndex = _worldIndex;
		levelKey = _key;

		// set property dicts
		bgDialsData = new BGDialsData( );
		bgDialsData.Reset( Colors.GetBGTheme( worldIndex ) );
		ClearAllPropDataLists( );
	}

	public bool HasLockstepEnemies()
	{
		// Linear scan; an empty enemy list returns false.
		for ( int i = 0; i < enemyDatas.Count; i++ ) {
			if ( enemyDatas[ i ].isLockstep ) {
				return true;
			}
		}
		return false;
	}

	public bool HasObedientEnemies()
	{
		for ( int i = 0; i < enemyDatas.Count; i++ ) {
			if ( enemyDatas[ i ].obedience != 0f ) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// An enemy counts as regular only when it is not lockstep, has zero obedience and does not use
	/// player input. One enemy can satisfy several of the other Has queries, but never this one as
	/// well.
	/// </summary>
	public bool HasRegularEnemies()
	{
		for ( int i = 0; i < enemyDatas.Count; i++ ) {
			if ( ! enemyDatas[ i ].isLockstep && enemyDatas[ i ].obedience == 0f && ! enemyDatas[ i ].UsesPlayerInput( ) ) {
				return true;
			}
		}
		return false;
	}

	public bool HasUsesPlayerInputEnemies()
	{
		for ( int i = 0; i < enemyDatas.Count; i++ ) {
			if ( enemyDatas[ i ].UsesPlayerInput( ) ) {
				return true;
			}
		}
		return false;
	}

	public Rect							BoundsLocal {
		get {
			return boundsLocal;
		}
	}

	public Rect 						BoundsLocalFlush {
		get {
			return boundsLocalFlush;
		}
	}

	public Rect BoundsLocalMinSize {
		get {
			return boundsLocalMinSize;
		}
	}

    public Rect BoundsLocalWithoutSegueStreets {
        get {
            return boundsLocalWithoutSegueStreets;
        }
    }

	/// <summary>
	/// Recomputed from boundsLocal and AbsolutePos on every read; nothing is cached.
	/// </summary>
	public Rect 						BoundsGlobal {
		get {
			return TransposeRectToGlobal( boundsLocal );
		}
	}

	public Rect 						BoundsGlobalFlush {
		get {
			return TransposeRectToGlobal( boundsLocalFlush );
		}
	}

	public Rect BoundsGlobalMinSize {
		get {
			return TransposeRectToGlobal( boundsLocalMinSize );
		}
	}

	public Rect BoundsGlobalWithoutSegueStreets {
		get {
			return TransposeRectToGlobal( boundsLocalWithoutSegueStreets );
		}
	}

	/// <summary>
	/// Rect is a struct, so this shifts a copy and keeps its size. For example, local xMin -3, yMin
	/// -2, width 6 and height 4 with absolutePos (10, 20) gives xMin 7 and yMin 18.
	/// </summary>
	private Rect TransposeRectToGlobal( Rect sourceRect )
	{
		sourceRect.center += AbsolutePos;
		return sourceRect;
	}

	/// <summary>
	/// Side 0 is top, 1 right, 2 bottom, 3 left, and any other value returns null. The live list is
	/// returned, so changes made by the caller change this level's walls.
	/// </summary>
	public List<Vector2> GetWallSegmentsOfSide( int side )
	{
		// Only the top list is checked. The fallback builds all four sides from the flush bounds
		// as they stand at this moment.
		if ( wallSegmentsT == null ) {
			ResetWallSegmentsFromBoundsLocalFlush( );
			Debug.LogError( "Yoinks! We haven't set wallSegments for level (so I'm just defaulting them): " + levelKey );
		}

		List<Vector2> listToReturn = null;

		switch ( side ) {
			case 0:
				listToReturn = wallSegmentsT;
				break;

			case 1:
				listToReturn = wallSegmentsR;
				break;

			case 2:
				listToReturn = wallSegmentsB;
				break;

			case 3:
				listToReturn = wallSegmentsL;
				break;
		}

		return listToReturn;
	}

	/// <summary>
	/// Turns a stored span into two global endpoints on the flush edge of that side. The top edge
	/// uses yMax and the bottom edge uses yMin. A segmentIndex outside the list throws from the
	/// List indexer.
	/// </summary>
	public Vector2[] GetFullWallSegmentGlobal( int side, int segmentIndex )
	{
		Vector2 segmentToReturn = GetWallSegmentsOfSide( side )[ segmentIndex ];

		switch ( side ) {
			case 0:
				return new Vector2[ 2 ] {
					new Vector2( segmentToReturn.x, BoundsGlobalFlush.yMax ),
					new Vector2( segmentToReturn.y, BoundsGlobalFlush.yMax )
				};

			case 1:
				return new Vector2[ 2 ] {
					new Vector2( BoundsGlobalFlush.xMax, segmentToReturn.x ),
					new Vector2( BoundsGlobalFlush.xMax, segmentToReturn.y )
				};

			case 2:
				return new Vector2[ 2 ] {
					new Vector2( segmentToReturn.x, BoundsGlobalFlush.yMin ),
					new Vector2( segmentToReturn.y, BoundsGlobalFlush.yMin )
				};
			case 3:
				return new Vector2[ 2 ] {
					new Vector2( BoundsGlobalFlush.xMin, segmentToReturn.x ),
					new Vector2( BoundsGlobalFlush.xMin, segmentToReturn.y )
				};
		}

		return null;
	}

	public void SetAbsolutePos( Vector2 _absolutePos, bool doUpdateLevelFile )
	{
		// Rounds each coordinate to the nearest even number. For 3.2, Round(1.6) is 2, giving 4.
		// For 5, Mathf.Round(2.5) returns the even 2, giving 4.
		absolutePos = new Vector2( Mathf.Round( _absolutePos.x * 0.5f ) * 2.0f, Mathf.Round( _absolutePos.y * 0.5f ) * 2.0f );

		// The level file is written only when the caller asks, and then whether or not the
		// position changed.
		if ( doUpdateLevelFile ) {
			LevelSaverLoader.UpdateLevelPropertiesInLevelFile( this );
		}
	}

	public void SetDesignerFlag( int _designerFlag, bool doUpdateLevelFile )
	{
		// An unchanged value skips both the assignment and the file write.
		if ( designerFlag != _designerFlag ) {
			designerFlag = _designerFlag;
			if ( doUpdateLevelFile ) {
				LevelSaverLoader.UpdateLevelPropertiesInLevelFile( this );
			}
		}
	}

	// hack to set isSecretLevel without resaving the file (since we can't know it until after we've successfully loaded it)
	public void SetIsSecretLevel( bool _isSecretLevel )
	{
		isSecretLevel = _isSecretLevel;
	}

	public void SetPosWorld( Vector2 _posWorld )
	{
		posWorld = _posWorld;
	}

	/// <summary>
	/// Assigns new instances instead of clearing the old ones, so references held elsewhere keep
	/// the old contents. bgDialsData and playerBStartData are not touched.
	/// </summary>
	public void ClearAllPropDataLists( )
	{
		coverupChannelDatas = new CoverupChannelData[ 5 ];
		movingStreetChannelDatas = new MovingStreetChannelData[ 6 ];

		for ( int i = 0; i < coverupChannelDatas.Length; i++ ) {
			coverupChannelDatas[ i ] = new CoverupChannelData( );
		}

		for ( int i = 0; i < movingStreetChannelDatas.Length; i++ ) {
			movingStreetChannelDatas[ i ] = new MovingStreetChannelData( );
		}

		bombDatas 						= new List<BombData>( );
		cameraEffectZoneDatas 			= new List<CameraEffectZoneData>( );
		cartEchoDatas 					= new List<CartEchoData>( );
		cartEchoSpawnerDatas 			= new List<CartEchoSpawnerData>( );
		cartEchoSpawnerSwitchDatas 		= new List<CartEchoSpawnerSwitchData>( );
		cartTeleporterDatas 			= new List<CartTeleporterData>( );
		challengeModeCheckpointDatas 	= new List<ChallengeModeCheckpointData>( );
		coverupDatas 					= new List<CoverupData>( );
		coverupLockDatas 				= new List<CoverupLockData>( );
		enemyDatas 						= new List<EnemyData>( );
		enemyGateDatas 					= new List<EnemyGateData>( );
		fastTravelSpotDatas 			= new List<FastTravelSpotData>( );
		intersectionLockDatas 			= new List<IntersectionLockData>( );
		intersectionSwitchDatas 		= new List<IntersectionSwitchData>( );
		lengtherDatas 					= new List<LengtherData>( );
		movingStreetDatas 				= new List<MovingStreetData>( );
		oneWayStreetDatas 				= new List<OneWayStreetData>( );
		oneWayStreetReverserDatas 		= new List<OneWayStreetReverserData>( );
		padkeyDatas 					= new List<PadkeyData>( );
		padlockDatas 					= new List<PadlockData>( );
		playerStartData 				= new PlayerStartData( );
		// Default start position used until loaded data replaces it.
		playerStartData.pos 			= new Vector2( -50f, 0f );
		progressGateDatas 				= new List<ProgressGateData>( );
		rateGameLocerDatas 				= new List<RateGameLocerData>( );
		starDatas 						= new List<StarData>( );
		streetDatas 					= new List<StreetData>( );
		streetFlipperDatas 				= new List<StreetFlipperData>( );
		worldWarpDatas 					= new List<WorldWarpData>( );
	}

	/// <summary>
	/// Reads absolutePos from the other levels, so every level's position must be set before this
	/// runs. Links whose other key has no level are removed from the caller's list.
	/// </summary>
	public void SetInternalBounds( Dictionary<string, LevelData> allLevelDatas, List<LevelLinkData> allLevelLinkDatas )
	{
		// Starts as a zero-size rect at the local origin, and each endpoint below updates it in
		// place by ref.
		boundsLocalWithoutSegueStreets = new Rect( 0f, 0f, 0f, 0f );

		// OneWayStreets

		foreach ( var item in oneWayStreetDatas ) {
			GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.startPos );
			GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.endPos );
		}

		// MovingStreets

		foreach ( var item in movingStreetDatas ) {
			GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.startPosA );
			GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.endPosA );
			GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.startPosB );
			GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.endPosB );
		}

		// Streets

		foreach ( var item in streetDatas ) {
            GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.startPos );
            GameMathUtils.UpdateRectFromPoint( ref boundsLocalWithoutSegueStreets, item.endPos );
		}

		// Set boundsLocal to boundsLocalWithoutSegueStreets to start

		boundsLocal = boundsLocalWithoutSegueStreets;

		// LevelLinks

		for ( int i = allLevelLinkDatas.Count - 1; i >= 0; i-- ) {
			LevelLinkData linkData = allLevelLinkDatas[ i ];

			if ( ! linkData.DoesLinkLevel( levelKey ) )
				continue;

			string otherKey = linkData.OtherKey( levelKey );
			if ( ! allLevelDatas.ContainsKey( otherKey ) ) {
				Debug.LogError( "We're trying to make a LevelLink, but there's no file with this key: " + otherKey );
				allLevelLinkDatas.RemoveAt( i );
				continue;
			}
			LevelData otherLevelData = allLevelDatas[ otherKey ];

			// Converts the link point from the other level's frame into this one. With the other
			// level at (10, 0), this level at (4, 0) and a link point of (-1, 2), relAbsPos is (6,
			// 0) and linkPos becomes (5, 2).
			Vector2 relAbsPos = otherLevelData.absolutePos - absolutePos;
			Vector2 linkPos = linkData.GetConnectingPosB( levelKey ); // relative to levelB
			linkPos += relAbsPos;
			GameMathUtils.UpdateRectFromPoint( ref boundsLocal, linkPos );
		}

		// extend bounds by 1 square on any side
		boundsLocal.xMin--;
		boundsLocal.xMax++;
		boundsLocal.yMin--;
		boundsLocal.yMax++;

		boundsLocalWithoutSegueStreets.xMin--;
		boundsLocalWithoutSegueStreets.xMax++;
		boundsLocalWithoutSegueStreets.yMin--;
		boundsLocalWithoutSegueStreets.yMax++;

		// The minimum size comes from the street-only bounds, so link points never enlarge
		// boundsLocalMinSize or boundsLocalFlush.
		boundsLocalMinSize 	= GameMathUtils.GetMinScreenRectangle( boundsLocalWithoutSegueStreets, Vector2.zero );
		boundsLocalFlush 	= new Rect( boundsLocalMinSize );
	}

	/// <summary>
	/// Uses the flush bounds at call time, so any earlier ModifyBoundsFlushToMeetLevel trims are
	/// reflected. Each side gets one span covering its whole edge.
	/// </summary>
	public void ResetWallSegmentsFromBoundsLocalFlush( )
	{
		Rect globalBounds = BoundsGlobalFlush;

		wallSegmentsT = new List<Vector2>( new Vector2[ 1 ] { new Vector2( globalBounds.xMin, globalBounds.xMax ) } );
		wallSegmentsR = new List<Vector2>( new Vector2[ 1 ] { new Vector2( globalBounds.yMin, globalBounds.yMax ) } );
		wallSegmentsB = new List<Vector2>( new Vector2[ 1 ] { new Vector2( globalBounds.xMin, globalBounds.xMax ) } );
		wallSegmentsL = new List<Vector2>( new Vector2[ 1 ] { new Vector2( globalBounds.yMin, globalBounds.yMax ) } );
	}

	/// <summary>
	/// Only this level's boundsLocalFlush changes, and any side value outside 0 to 3 leaves it as
	/// it is.
	/// </summary>
	public void ModifyBoundsFlushToMeetLevel( LevelData otherLevelData )
	{
		Rect myGlobalBounds = BoundsGlobalFlush;
		Rect otherGlobalBounds = otherLevelData.BoundsGlobalFlush;
		int sideOfBorder = GameMathUtils.GetSideRectIsOn( myGlobalBounds, otherGlobalBounds );

		float amountToPad;
		// bounds are changing for me, but not otherLevel
		switch ( sideOfBorder ) {

			case 0:
				// If my yMax is 10 and the other's yMin is 8, the pad is 2 and height drops by 2,
				// so my top lands on 8. If there is a gap, the pad is negative and the height
				// grows to meet the other level.
				amountToPad = myGlobalBounds.yMax - otherGlobalBounds.yMin;

				boundsLocalFlush.height -= amountToPad;
				break;

			case 1:
				amountToPad = myGlobalBounds.xMax - otherGlobalBounds.xMin;

				boundsLocalFlush.width -= amountToPad;
				break;

			case 2:
				// If the other's yMax is 3 and my yMin is 1, y rises by 2 and height drops by 2,
				// so yMax stays where it was.
				amountToPad = otherGlobalBounds.yMax - myGlobalBounds.yMin;

				boundsLocalFlush.y += amountToPad;
				boundsLocalFlush.height -= amountToPad;
				break;

			case 3:
				amountToPad = otherGlobalBounds.xMax - myGlobalBounds.xMin;

				boundsLocalFlush.x += amountToPad;
				boundsLocalFlush.width -= amountToPad;
				break;
		}
	}

	/// <summary>
	/// Only this level's list for the side is changed, and the span removed is the other level's
	/// whole flush extent on that axis.
	/// </summary>
	public void SubtractFromWallSegmentsFromLevel( LevelData otherLevelData )
	{
		Rect myGlobalBounds = BoundsGlobalFlush;
		Rect otherGlobalBounds = otherLevelData.BoundsGlobalFlush;

		int sideOfBorder = GameMathUtils.GetSideRectIsOn( myGlobalBounds, otherGlobalBounds );

		// bounds are changing for both levels
		switch ( sideOfBorder ) {

			case 0:
				SubtractFromWallSegment( ref wallSegmentsT, new Vector2( otherGlobalBounds.xMin, otherGlobalBounds.xMax ) );
				break;

			case 1:
				SubtractFromWallSegment( ref wallSegmentsR, new Vector2( otherGlobalBounds.yMin, otherGlobalBounds.yMax ) );
				break;

			case 2:
				SubtractFromWallSegment( ref wallSegmentsB, new Vector2( otherGlobalBounds.xMin, otherGlobalBounds.xMax ) );
				break;			

			case 3:
				SubtractFromWallSegment( ref wallSegmentsL, new Vector2( otherGlobalBounds.yMin, otherGlobalBounds.yMax ) );
				break;			
		}
	}

	private void SubtractFromWallSegment( ref List<Vector2> mySegments, Vector2 subtractionSegment )
	{
		// Every pass below would do nothing on an empty list anyway.
		if ( mySegments.Count == 0 ) {
			return;
		}

		// 1. Completely remove any overlapping wallSegments
		for ( int i = mySegments.Count - 1; i >= 0; i-- ) {
			// Pass 1 removes segments lying wholly inside the span, exact matches included. It
			// runs backwards so RemoveAt does not skip the following segment.
			if ( mySegments[ i ].x >= subtractionSegment.x ) {	// start of mySegment is greater than / equal to start of subtractionSegment
				if ( mySegments[ i ].y <= subtractionSegment.y ) {	// end of mySegment is less than / equal to end of subtractionSegment

					mySegments.RemoveAt( i );

				}
			}
		}

		// 2. Find a segment whose floor and ceiling encapsulate the subtractionSegment, delete it, and replace it with 2
		for ( int i = 0; i < mySegments.Count; i++ ) {
			// Pass 2 applies only when the span sits strictly inside one segment. For example, (0,
			// 10) minus (3, 6) becomes (0, 3) and (6, 10). It stops after the first split.
			if ( subtractionSegment.x > mySegments[ i ].x ) {		// we are greater than mySegment's floor
				if ( subtractionSegment.x < mySegments[ i ].y ) {		// we are less than mySegment's ceiling

					if ( subtractionSegment.y > mySegments[ i ].x ) {	// other's ceiling is greater than mySegment's floor
						if ( subtractionSegment.y < mySegments[ i ].y ) {	// other's ceiling is less than mySegment's ceiling

							// kill mySegment and add in two (since we're encapsulated on both sides)
							mySegments.Insert( i + 1, new Vector2( subtractionSegment.y, mySegments[ i].y ) );
							mySegments[ i ] = new Vector2( mySegments[ i ].x, subtractionSegment.x );
							break;
						}
					}
				}
			}
		}

		// 3. Find any straggling segments whose ceilings fall into subtractionSegment; set them to be subtractionSegment's floor
		for ( int i = 0; i < mySegments.Count; i++ ) {
			// Pass 3 cuts the segment that straddles the span's start. After the split in pass 2,
			// (0, 3) no longer matches because 3 < 3 is false.
			if ( subtractionSegment.x > mySegments[ i ].x ) {		// we are greater than mySegment's floor
				if ( subtractionSegment.x < mySegments[ i ].y ) {		// we are less than mySegment's ceiling

					mySegments[ i ] = new Vector2( mySegments[ i ].x, subtractionSegment.x );
					break;
				}
			}
		}

		// 4. Find any last segments whose floors fall into subtractionSegment; set them to be subtractionSegment's ceiling
		for ( int i = 0; i < mySegments.Count; i++ ) {
			// Pass 4 cuts the segment that straddles the span's end. For example, (0, 10) minus
			// (-2, 4) passes every earlier test untouched and becomes (4, 10) here.
			if ( subtractionSegment.y > mySegments[ i ].x ) {		// our ceiling is greater than mySegment's floor
				if ( subtractionSegment.y < mySegments[ i ].y ) {		// our ceiling is less than mySegment's ceiling

					mySegments[ i ] = new Vector2( subtractionSegment.y, mySegments[ i ].y );
					break;
				}
			}
		}

		// 5. kill any zero-length segments
		for ( int i = mySegments.Count - 1; i >= 0; i-- ) {
			// Pass 5 removes spans whose end no longer exceeds their start, such as (3, 3) left
			// behind when edges touch exactly.
			if ( mySegments[ i ].x >= mySegments[ i ].y ) {

				mySegments.RemoveAt( i );
			}
		}
	}
}
