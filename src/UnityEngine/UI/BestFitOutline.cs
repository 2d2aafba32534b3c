/*
 * Draws an outline as four shadow copies at the diagonal offsets of effectDistance. The offsets
 * shrink along with a best-fit Text, so the outline stays in proportion to the font size actually
 * used.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Effects/BestFit Outline", 15)]
	public class BestFitOutline : Shadow
	{
		protected BestFitOutline()
		{}

		public override void ModifyVertices(List<UIVertex> verts)
		{
			if (!IsActive())
				return;
			
			Text text = GetComponent<Text>();
			
			float bestFitRate = 1.0F;
			if(text && text.resizeTextForBestFit)
			{
				// E.g. a max size of 41 with best fit settling on 20 gives 0.5. Without a Text or
				// best fit, the rate stays 1.
				bestFitRate = 
					(float)text.cachedTextGenerator.fontSizeUsedForBestFit / (text.resizeTextMaxSize - 1);
			}

			int start = 0;
			int end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * bestFitRate, effectDistance.y * bestFitRate );
			
			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, effectDistance.x * bestFitRate, -effectDistance.y * bestFitRate );
			
			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * bestFitRate, effectDistance.y * bestFitRate );
			
			start = end;
			end = verts.Count;
			ApplyShadow(verts, effectColor, start, verts.Count, -effectDistance.x * bestFitRate, -effectDistance.y * bestFitRate );
		}
	}
}
