-- The base package: the game's Lua entry. MainLua.LoadBasePkg runs this chunk, then calls base.EventRegister.
base = {}

function base.EventRegister()
    base.registered = true
end
