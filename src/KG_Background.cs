/*
 * Appends six keypoints after the list's last one, each 10 to 40 units further in x. Heights
 * alternate up and down by 4 to 10 units inside 0 to 10.
 */
using System.Collections.Generic;
using UnityEngine;

public class KG_Background : KeypointGenerator
{
	public override void GenerateKeypoint(List<SlopeKeypoint> keypoints)
	{
        float distmin = 10;
        float distmax = 30;

		float keypointheightmin = 0;
		float keypointheightmax = 10;
		float keypointheightdeclivemin = 4;
		float keypointheightdeclivemax = 6;

        SlopeKeypoint lastKeypoint = keypoints[keypoints.Count-1];
        float inv = 1;
		for(int i=0; i<6; ++i)
		{
			lastKeypoint = new SlopeKeypoint(lastKeypoint);
			lastKeypoint.position.x += distmin + Random.Range(0, distmax);

			float newheight = Random.Range(keypointheightmin, keypointheightmax);

			// Si test, on prends la premiere valide
			int essais = 100;
			// Up to 100 tries look for a step that stays within range; if none fits, the random
			// height drawn before the loop is kept.
			while(essais-- > 0)
			{
                float diff = inv * (keypointheightdeclivemin + Random.Range(0, keypointheightdeclivemax));
				float newtheight = lastKeypoint.position.y + diff;

				if(newtheight <= keypointheightmax && newtheight >= keypointheightmin)
				{
					newheight = newtheight;
					break;
				}
			}

            lastKeypoint.position.y = newheight;
            inv = -inv;

			// Do stuff with this keypoint
            AddKeypoint(keypoints, lastKeypoint);
		}
	}
}
