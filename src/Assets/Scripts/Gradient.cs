/*
 * UI vertex effect that shades a graphic from bottomColor at its lowest vertex to topColor at its
 * highest; it does nothing when inactive or when there are no vertices.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Effects/Gradient")]
public class Gradient : BaseVertexEffect {
    [SerializeField]
	private Color32 topColor = Color.white;
	
	[SerializeField]
	private Color32 bottomColor = Color.black;
	
	public override void ModifyVertices(List<UIVertex> vertexList) {
	   if (!IsActive()) {
	        return;
	    }
	
	    if(vertexList.Count > 0) {
	      int count = vertexList.Count;
	      float bottomY = vertexList[0].position.y;
	      float topY = vertexList[0].position.y;
	
	      for (int i = 1; i < count; i++) {
	        float y = vertexList[i].position.y;
	        if (y > topY) {
	          topY = y;
	        } else if (y < bottomY) {
	          bottomY = y;
	        }
	      }
	
	      float yPos = topY - bottomY;
	      for (int i = 0; i < count; i++) {
	        UIVertex uiVertex = vertexList[i];
	        // t is the vertex's height within the range: with bottom 0 and top 20, a vertex at 5
	        // gets 25% of the way to topColor.
	        uiVertex.color = Color32.Lerp(bottomColor, topColor, (uiVertex.position.y - bottomY) / yPos);
	        vertexList[i] = uiVertex;
	      }
	    }
	  }
}
