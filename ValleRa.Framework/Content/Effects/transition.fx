// Shows the stored screen where the mask is darker than the transition position, so the screen
// appears through the mask as TransitionPosition rises from 0 to 1.
float TransitionPosition;

sampler ScreenSampler : register(s0);
sampler MaskSampler : register(s1);

float4 TransitionPixelShader(float2 texCoord : TEXCOORD0) : COLOR0
{
    float4 color = tex2D(ScreenSampler, texCoord);
    float mask = tex2D(MaskSampler, texCoord).r;
    color.a *= saturate((TransitionPosition - mask) * 8 + TransitionPosition);
    return color;
}

technique Transition
{
    pass Pass1
    {
        PixelShader = compile ps_2_0 TransitionPixelShader();
    }
}
