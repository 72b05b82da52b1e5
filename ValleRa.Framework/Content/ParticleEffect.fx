// Point-sprite particles: each vertex moves from its position along its velocity for the time
// since its birth, and fades out over its five-second life.
float4x4 View;
float4x4 Projection;
float ViewportHeight;
float CurrentTime;

struct VertexShaderInput
{
    float3 Position : POSITION0;
    float3 Velocity : NORMAL0;
    float4 Random : COLOR0;
    float Time : TEXCOORD0;
};

struct VertexShaderOutput
{
    float4 Position : POSITION0;
    float Size : PSIZE0;
    float4 Color : COLOR0;
};

VertexShaderOutput ParticleVertexShader(VertexShaderInput input)
{
    VertexShaderOutput output;
    float age = CurrentTime - input.Time;
    float4 position = float4(input.Position + input.Velocity * age, 1);
    output.Position = mul(mul(position, View), Projection);
    output.Size = 4 * Projection._m11 * ViewportHeight / output.Position.w;
    output.Color = float4(input.Random.rgb, saturate(1 - age / 5));
    return output;
}

float4 ParticlePixelShader(float4 color : COLOR0) : COLOR0
{
    return color;
}

technique Particles
{
    pass Pass1
    {
        PointSpriteEnable = true;
        VertexShader = compile vs_2_0 ParticleVertexShader();
        PixelShader = compile ps_2_0 ParticlePixelShader();
    }
}
