// Stands in for the game's front and game servers: socket.io front role on --port, game role on the next port, all state in memory.
'use strict';
const fs = require('fs'), path = require('path'), crypto = require('crypto'), readline = require('readline');
const { Server } = require('socket.io');

// ---- setup: ports, payload cipher (src CryptoNet), tables ----
const portArg = process.argv.indexOf('--port');
const PORT = portArg > 0 ? +process.argv[portArg + 1] : 4000, GAME_PORT = PORT + 1, HOST = '127.0.0.1', VERSION = 116;
const KEY = Buffer.from('CIPHER_KEY_PLACEHOLDER_32_CHARS!', 'utf8'), IV = Buffer.from('CIPHER_IV_16CHAR', 'utf8');
const enc = s => { const c = crypto.createCipheriv('aes-256-cbc', KEY, IV); return c.update(s, 'utf8', 'base64') + c.final('base64'); };
const dec = s => { const d = crypto.createDecipheriv('aes-256-cbc', KEY, IV); return d.update(s, 'base64', 'utf8') + d.final('utf8'); };

const TABLE_DIR = path.join(__dirname, '../../src/Resources/Table'), tables = {};
const lowerKeys = o => Object.fromEntries(Object.entries(o).map(([k, v]) => [k.toLowerCase(), v]));
function table(name) {
	if (!tables[name]) {
		try { tables[name] = JSON.parse(fs.readFileSync(path.join(TABLE_DIR, name + '.json'), 'utf8').replace(/^\uFEFF/, '')).map(lowerKeys); }
		catch (e) { return []; }
	}
	return tables[name];
}
const row = (name, idx) => table(name).find(r => +r.index === +idx);
const G = key => { const r = table('global').find(r => r.index === key); return r ? +r.value || 0 : 0; };
const fishRow = idx => row('character', idx) || row('npc', idx);
const enumv = (v, names) => isNaN(+v) ? names.indexOf(v) : +v;
const REWARD_TYPES = ['None', 'Stat', 'Gold', 'Egg', 'Fish', 'Item'], WEIGHT_TYPES = ['None', 'EarnWeight'];

// ---- state ----
const accounts = new Map(), rooms = new Map(), guilds = new Map(), coupons = new Map(), orders = new Set();
const gameNotice = { title: '', contents: '' };
let seq = 0;
const now = () => Date.now(), iso = (t = now()) => new Date(t).toISOString();
const DAY = 86400000, WEEK = 7 * DAY;
const weekStart = () => Math.floor((now() - 4 * DAY) / WEEK) * WEEK + 4 * DAY; // weeks begin on Monday 00:00 UTC
const ATTENDANCE_GOLD = [100, 150, 200, 250, 300, 400, 500];
const STAT_KEYS = { 1: 'statSpeedPoint', 2: 'statAgilityPoint', 3: 'statGrowthPoint' };
const online = () => [...accounts.values()].filter(a => a.socket);
const rand = list => list[Math.floor(Math.random() * list.length)];

const emitS = (s, ev, arr) => { if (s) s.emit(ev, enc(JSON.stringify(arr))); };
const send = (a, ev, arr) => emitS(a && a.socket, ev, arr);
const peers = a => a.room && rooms.has(a.room) ? [...rooms.get(a.room)].filter(b => b !== a) : [];
const toRoom = (a, ev, arr) => { send(a, ev, arr); for (const b of peers(a)) send(b, ev, arr); };

// ---- fish, weights, growth, leagues, maps ----
const owned = (a, idx) => a.playerFishes.includes(+idx);
const groupRows = g => table('character').filter(r => +r.group === +g && +r.opentype !== 1);
const buyable = () => table('character').filter(r => !+r.opentype && +r.grade <= 3);
function passiveValue(a, idx) {
	const lv = a.passives[idx] || 0, p = row('passive', idx);
	return lv && p ? +p.increase * lv : 0;
}
const defaultWeight = a => (+(fishRow(a.lastUseFish) || {}).weight || 0) + Math.round(passiveValue(a, 1));
function growthRow(w) {
	const t = table('growth');
	let r = t[0];
	for (const x of t) if (+x.weight <= w) r = x;
	return r;
}
const leagueOf = w => { const g = growthRow(w); return g && +g.league || 1; };
const leagueMap = l => +(row('league', l) || {}).defaultmapindex || l;
const mapType = m => +(row('map', m) || {}).type || 0;
const mapBattleType = m => ({ 2: 2, 3: 6 })[mapType(m)] || 0; // Free map: Drain, tutorial map: Tutorial, else Peace
const startPos = m => { const r = row('map', m) || {}; return [+r.holex || 0, +r.holey || 0]; };
function growthRate(a) { // ParameterBox.rewardWeightRate
	const ch = fishRow(a.lastUseFish) || {}, g = growthRow(a.weight);
	let r = (+ch.growth || 0) * 0.01 + Math.pow(a.statGrowthPoint, G('CONSTANT_GROWTH1')) * G('CONSTANT_GROWTH2');
	for (const b of liveBuffs(a)) { const t = row('buff', b[0]); if (t && +t.affecttype === 6) r *= 1 + (+t.param1 || 0) * 0.01; }
	if (g && g.maxgrowth !== undefined) r = Math.min(r, +g.maxgrowth * 0.01);
	return r;
}
const liveBuffs = a => (a.buffs || []).filter(b => b[1] > now());

// ---- accounts ----
function newAccount(uid, channelId, deviceID, nickname, fish) {
	const a = {
		uniqueID: crypto.randomBytes(12).toString('hex'), uid: uid || null, channelId: channelId || null, deviceID, nickname,
		passives: {}, gold: 0, lastUseFish: fish, level: 1, statTotal: 0, statLeftPoint: 0, statSpeedPoint: 0, statAgilityPoint: 0, statGrowthPoint: 0,
		weight: 0, weightMax: 0, weightWeek: 0, weightStack: 0, playerFishes: [fish], achieves: {}, rewardEarnWeightIndex: 0,
		kakaoFriendInviteCount: 0, kakaoFriendInvites: {}, gotEventReward: false, gameNotifyOff: false, reviewState: 0, hasFirstBuy: false,
		lifeTimeItems: [], items: {}, usedItems: [], gm: 0, killCount: 0, kills: 0, deaths: 0, dead: false, mails: [], revenges: [],
		attendance: { week: 0, count: 0, day: -1 }, guild: null, rgid: '', map: 0, room: null, league: 1, socket: null
	};
	a.weight = a.weightMax = a.weightWeek = defaultWeight(a);
	a.league = leagueOf(a.weight);
	a.life = { gold: 0, stat: 0, max: a.weightMax };
	for (const r of [...table('achieve')].sort((x, y) => x.index - y.index)) if (!a.achieves[r.group]) a.achieves[r.group] = { index: +r.index, state: 0 };
	addMail(a, { type: 2, msgIndex: messageMail(), rewards: [{ rt: 2, rv: G('BUY_FISH_GOLD') }] });
	accounts.set(a.uniqueID, a);
	return a;
}
const PLAYER_INFO_KEYS = ['passives', 'gold', 'lastUseFish', 'level', 'statTotal', 'statLeftPoint', 'statSpeedPoint', 'statAgilityPoint', 'statGrowthPoint',
	'weight', 'weightMax', 'weightWeek', 'weightStack', 'playerFishes', 'achieves', 'rewardEarnWeightIndex', 'kakaoFriendInviteCount',
	'kakaoFriendInvites', 'gotEventReward', 'gameNotifyOff', 'reviewState', 'hasFirstBuy', 'lifeTimeItems', 'items'];
const playerInfo = a => Object.fromEntries(PLAYER_INFO_KEYS.map(k => [k, a[k]]));
function otherInfo(a) {
	const m = a.move;
	return [a.uniqueID, a.sid, a.nickname, a.lastUseFish, a.level, a.statSpeedPoint, a.statAgilityPoint, a.statGrowthPoint, a.weight, a.weightMax,
		a.passives, m[0], m[1], m[2], m[3], m[4], m[5], m[6], m[7], Math.round(m[8]), liveBuffs(a)];
}
const addStat = (a, n) => { a.statTotal += n; a.statLeftPoint += n; if (a.life) a.life.stat += n; };
const addGold = (a, n) => { a.gold += n; if (a.life && n > 0) a.life.gold += n; };
// Server messages use the first mail text that week-rank mails don't use.
function messageMail() {
	const rankMsgs = table('weekranking').map(r => +r.msgindex), r = table('mail').find(r => !rankMsgs.includes(+r.index)) || table('mail')[0];
	return r ? +r.index : 0;
}
function addMail(a, m) {
	a.mails.push(Object.assign({ key: crypto.randomBytes(8).toString('hex'), date: iso(), read: false, got: false }, m));
}

// ---- rooms and battles ----
function joinRoom(a) {
	const key = mapType(a.map) === 3 ? 't' + a.uniqueID : 'm' + a.map, p = startPos(a.map);
	a.room = key;
	a.move = [p, 0, 0, 0, 0, p, '', 0, now()];
	a.buffs = [];
	a.protect = false;
	if (!rooms.has(key)) rooms.set(key, new Set());
	for (const b of rooms.get(key)) { send(a, 'join', [1, 0, otherInfo(b)]); send(b, 'join', [1, 0, otherInfo(a)]); }
	rooms.get(key).add(a);
	const b = a.battle, g = npcsOf(a);
	if (g) for (const n of g.npcs.values()) send(a, 'join', npcJoin(n));
	else if (mapType(a.map) === 2) roomNpcs.set(key, npcGroup(a.map, () => [...(rooms.get(key) || [])]));
	else if (b && b.a === a) b.npcs = npcGroup(a.map, () => [b.a, b.d].filter(x => x.battle === b && x.room));
	if (b && b.a === a) send(b.d, 'begin_battle', [b.type, b.end]);
}
function leaveRoom(a, reason, silent) {
	if (!a.room) return;
	const set = rooms.get(a.room);
	set.delete(a);
	if (!set.size) { rooms.delete(a.room); endNpcs(roomNpcs.get(a.room)); roomNpcs.delete(a.room); }
	if (!silent) for (const b of set) send(b, 'leave', [a.sid, reason]);
	a.room = null;
}
function quit(a, reason, silent) { // out of the map: the battle is lost, the room left
	if (a.battle) endBattle(a.battle, a);
	leaveRoom(a, reason, silent);
}
function startBattle(inv, tgt, type) {
	const secs = G('PVP_ROUND_TIME') || 60, b = { type, a: inv, d: tgt, end: now() + secs * 1000, kills: new Map() };
	b.timer = setTimeout(() => endBattle(b), secs * 1000);
	inv.battle = tgt.battle = b;
	return b;
}
// At the end of time the one with more kills wins; one who leaves the map loses. Each client drops every server pawn
// half a second after end_battle, so a second on whoever still shares its sea joins it again.
function endBattle(b, loser) {
	clearTimeout(b.timer);
	endNpcs(b.npcs);
	const k = x => b.kills.get(x) || 0;
	for (const [x, o] of [[b.a, b.d], [b.d, b.a]]) {
		if (x.battle !== b) continue;
		x.battle = null;
		send(x, 'end_battle', [x === loser ? 2 : loser ? 1 : k(x) > k(o) ? 1 : k(x) < k(o) ? 2 : 0, x.map]);
		const room = x.room;
		if (room) setTimeout(() => { if (x.room === room) rejoin(x); }, 1000);
	}
}
function rejoin(a) {
	for (const b of peers(a)) send(a, 'join', [1, 0, otherInfo(b)]);
	const g = npcsOf(a);
	if (g) for (const n of g.npcs.values()) send(a, 'join', npcJoin(n));
}

// ---- server NPCs: the prey the server keeps where clients spawn none (a Free map's room, a PvP battle) ----
// Each swims to a random point every patrol interval; one that attacks chases a lighter fish in its alert range and eats it.
const roomNpcs = new Map(), dist = (p, q) => Math.hypot(q[0] - p[0], q[1] - p[1]);
const along = (p, q, len) => { const d = dist(p, q), k = d ? Math.min(1, len / d) : 1; return [p[0] + (q[0] - p[0]) * k, p[1] + (q[1] - p[1]) * k]; };
const angleTo = (p, q) => Math.atan2(p[0] - q[0], q[1] - p[1]) * 180 / Math.PI; // 0 faces up, as the client turns fish
const npcAt = n => along(n.from, n.to, n.speed * (now() - n.t0) / 1000);
const userAt = a => { const [p, , v, , , d, , st, t] = a.move; return st ? along(p, d, v * (now() - t) / 1000) : p; };
const npcsOf = a => roomNpcs.get(a.room) || a.battle && a.battle.npcs;
const npcJoin = n => [1, 1, [n.sid, n.idx, npcAt(n), +n.c.scale || 1, angleTo(n.from, n.to)]];
const toGroup = (g, ev, arr) => { for (const x of g.who()) send(x, ev, arr); };
function npcGroup(map, who) {
	const g = { map, who, npcs: new Map(), last: {} };
	g.timer = setInterval(() => tickNpcs(g), 500);
	return g;
}
function endNpcs(g) {
	if (!g) return;
	clearInterval(g.timer);
	for (const n of g.npcs.values()) toGroup(g, 'leave', [n.sid, 1]);
}
function swim(g, n, to, target = '') {
	const at = npcAt(n), t = now();
	Object.assign(n, { from: at, to, t0: t });
	const msg = JSON.stringify([n.sid, at, n.speed, n.speed, angleTo(at, to), +n.c.turningspeed, to, target, 2, t]);
	for (const x of g.who()) if (x.socket) x.socket.emit('move', msg);
}
function tickNpcs(g) {
	const who = g.who().filter(x => !x.dead), t = now(), size = +(row('map', g.map) || {}).size || 20;
	if (!who.length) return;
	// The growth step of the lightest fish there picks the spawn rows: each keeps its count, one more every spawn time.
	const gi = +growthRow(Math.min(...who.map(x => x.weight))).index;
	for (const r of table('spawn').filter(r => +r.index === gi)) {
		const k = gi + '/' + r.npcid, c = fishRow(r.npcid);
		let missing = +r.maxcount - [...g.npcs.values()].filter(n => n.idx === +r.npcid).length;
		if (!c || missing <= 0 || t - (g.last[k] || 0) < +r.spawntime * 1000) continue;
		if (g.last[k]) missing = 1;
		g.last[k] = t;
		while (missing--) {
			const a = Math.random() * 2 * Math.PI, d = Math.sqrt(Math.random()) * size * 0.9, p = [d * Math.cos(a), d * Math.sin(a)];
			const n = { sid: 'n' + ++seq, idx: +r.npcid, c, weight: +c.weight, speed: +c.speed, from: p, to: p, t0: t, next: 0 };
			g.npcs.set(n.sid, n);
			toGroup(g, 'join', npcJoin(n));
		}
	}
	for (const n of g.npcs.values()) {
		const at = npcAt(n), prey = +n.c.alertreaction === 3 && who.filter(x => x.weight < n.weight && !x.protect && !shielded(x))
			.map(x => [x, userAt(x)]).filter(([x, p]) => dist(at, p) <= +n.c.alertrange).sort((x, y) => dist(at, x[1]) - dist(at, y[1]))[0];
		if (prey && dist(at, prey[1]) < 1) npcBite(n, prey[0]);
		else if (prey) { if (n.target !== prey[0].sid) swim(g, n, prey[1], n.target = prey[0].sid); else n.to = prey[1]; }
		else if (t >= n.next) {
			n.next = t + +n.c.patrolinterval * 1000;
			n.target = '';
			const d = +n.c.patroldistancemin + Math.random() * (+n.c.patroldistancemax - +n.c.patroldistancemin), a = Math.random() * 2 * Math.PI;
			const to = [at[0] + d * Math.cos(a), at[1] + d * Math.sin(a)];
			swim(g, n, dist([0, 0], to) > size ? along(at, [0, 0], d) : to);
		}
	}
}
// A fish bitten in a battle comes back lighter at once; elsewhere it dies.
function npcBite(n, prey) {
	const pvp = !!prey.battle, take = prey.weight;
	if (pvp) { prey.weight = defaultWeight(prey); prey.protect = true; }
	toRoom(prey, 'bump', [1, true, !pvp, n.sid, prey.sid, n.weight, pvp ? prey.weight : 0, take, 0, 0, now()]);
	if (pvp) toRoom(prey, 'auto_revival', [prey.sid, prey.weight]);
	else die(prey, null);
}
function eatNpc(a, g, n) {
	if (a.weight <= n.weight) return;
	g.npcs.delete(n.sid);
	const reward = Math.max(1, Math.round((+n.c.rewardweight || n.weight) * growthRate(a)));
	gain(a, reward);
	a.kills++;
	a.killCount++;
	toRoom(a, 'bump', [1, true, true, a.sid, n.sid, a.weight, 0, n.weight, reward, 0, now()]);
	send(a, 'kill_count', [a.killCount]);
	afterGain(a);
}
function enterMap(a, m, type = mapBattleType(m), end = null) {
	a.map = m;
	send(a, 'enter_map', [1, type, m, end, startPos(m)]);
}

// ---- growth, rewards, achievements after a gain ----
function gain(a, w) {
	a.weight += w;
	a.weightMax = Math.max(a.weightMax, a.weight);
	a.weightWeek = Math.max(a.weightWeek, a.weight);
	if (w > 0) a.weightStack += w;
}
function afterGain(a) {
	checkRewardByWeight(a);
	pushRanks();
	const l = leagueOf(a.weight);
	if (l > a.league) {
		a.league = l;
		send(a, 'change_league', [l]);
		const m = leagueMap(l);
		if (mapType(a.map) === 1 && m !== a.map && row('map', m)) { quit(a, 11); enterMap(a, m); }
	}
	checkAchieves(a);
}
function nextEarnReward(a) { // TableReaderRewardByWeight.GetTable(EarnWeight, statTotal, last bound + 1)
	const all = table('rewardbyweight'), earn = all.filter(r => enumv(r.weighttype, WEIGHT_TYPES) === 1);
	const bounds = [...new Set(earn.map(r => +r.stats))];
	if (!bounds.length) return null;
	const st = bounds.find(s => a.statTotal <= s) ?? bounds[bounds.length - 1], list = all.filter(r => +r.stats === st);
	const last = row('rewardbyweight', a.rewardEarnWeightIndex), w = last ? +last.boundweight + 1 : 0;
	return list.find(r => enumv(r.weighttype, WEIGHT_TYPES) === 1 && w < +r.boundweight) || list[list.length - 1];
}
function checkRewardByWeight(a) {
	for (let r = nextEarnReward(a); r && +r.index !== a.rewardEarnWeightIndex && a.weight >= +r.boundweight; r = nextEarnReward(a)) {
		const type = enumv(r.rewardtype, REWARD_TYPES), v = +r.reward || 0, stat = type === 1 ? v : 0, gold = type === 2 ? v : 0;
		a.rewardEarnWeightIndex = +r.index;
		addStat(a, stat);
		addGold(a, gold);
		const egg = type === 3 && (rand(buyable().filter(x => !owned(a, x.index))) || rand(buyable())); // the egg's fish, mailed
		if (egg) addMail(a, { type: 2, msgIndex: messageMail(), rewards: [{ rt: 4, rv: +egg.index }] });
		send(a, 'reward_by_weight', [1, stat, gold, [], a.rewardEarnWeightIndex]);
	}
}
function achieveProgress(a, type) {
	return [0, a.league, a.weightMax, a.deaths, a.kakaoFriendInviteCount, a.kills][type] || 0;
}
function checkAchieves(a) {
	for (const st of Object.values(a.achieves)) {
		const t = row('achieve', st.index);
		if (t && st.state === 0 && achieveProgress(a, +t.achievetype) >= +t.achievedata) {
			st.state = 1;
			send(a, 'achieve', [1, st.index, 1]);
		}
	}
}
// A fish the player gets: a new one is added and may complete its group's set (all below the top grade), which adds the top-grade fish.
function giveFish(a, idx) {
	const f = fishRow(idx);
	if (!f || owned(a, idx)) return { fresh: false, evo: 0 };
	a.playerFishes.push(+idx);
	const rows = groupRows(f.group), top = rows.find(r => +r.grade === 4);
	if (!top || owned(a, top.index) || !rows.every(r => +r.grade === 4 || owned(a, r.index))) return { fresh: true, evo: 0 };
	a.playerFishes.push(+top.index);
	return { fresh: true, evo: +top.index };
}

// ---- front role ----
const front = new Server(PORT);
front.on('connection', s => s.emit('gameserverlist', JSON.stringify({ result: 1, serverInfo: { host: HOST, port: GAME_PORT } })));

// ---- game role ----
const H = {};
const game = new Server(GAME_PORT);
game.on('connection', s => {
	s.emit('server_version', VERSION);
	s.onAny((ev, raw) => {
		const h = H[ev];
		if (!h) return console.log('unhandled event', ev);
		let p = [];
		try {
			const txt = typeof raw !== 'string' ? '[]' : ev === 'move' || raw[0] === '[' ? raw : dec(raw);
			p = JSON.parse(txt);
		} catch (e) { return console.log('bad payload for', ev, e.message); }
		const a = s.data.acc;
		if (!a && ev !== 'login' && ev !== 'create_user') return;
		try { h(s, p, a); } catch (e) { console.error(ev, e); }
	});
	s.on('disconnect', () => {
		const a = s.data.acc;
		if (a && a.socket === s) { quit(a, 13); a.socket = null; a.map = 0; }
	});
});

// ---- account: create_user, login and the pushes that follow ----
function starterFishes() {
	const list = [];
	for (let n = 1, f = 0; n <= G('INIT_USER_FISH_COUNT'); n++) list.push(f = G('INIT_USER_FISH_' + n) || f);
	return list;
}
H.create_user = (s, [loginType, channelId, uid, nickname, fish, deviceID]) => {
	const nick = String(nickname || '').replace(/ /g, ''), starters = starterFishes(), all = [...accounts.values()];
	const r = !nick ? 1003 : nick.length > 20 ? 1004 : all.some(x => x.nickname === nick || (uid && x.uid === uid)) ? 1002
		: starters.length && !starters.includes(+fish) ? 1005 : 1;
	if (r !== 1) return emitS(s, 'create_user', [r]);
	const a = newAccount(uid, channelId, deviceID, nick, +fish);
	emitS(s, 'create_user', [1, a.nickname, a.deviceID, a.uniqueID]);
};
H.login = (s, [loginType, channelId, uid, uniqueID, deviceID, invadeType, target]) => {
	const all = [...accounts.values()];
	const a = (uid && all.find(x => x.uid === uid)) || (uniqueID && accounts.get(uniqueID)) || (!uid && !uniqueID && deviceID && all.find(x => x.deviceID === deviceID));
	if (!a) return emitS(s, 'login', [1100]);
	if (a.socket && a.socket !== s) { quit(a, 3); a.socket.data.acc = null; }
	if (s.data.acc && s.data.acc !== a) { quit(s.data.acc, 3); s.data.acc.socket = null; }
	a.socket = s;
	s.data.acc = a;
	a.sid = 's' + ++seq;
	a.map = 0;
	if (uid) a.uid = uid;
	emitS(s, 'login', [1, a.sid, a.uniqueID, a.nickname, now(), playerInfo(a), a.gm, a.killCount, a.dead, 3]);
	pushAttendance(a);
	send(a, 'special_events', [table('specialevent').filter(r => !(a.hasFirstBuy && +r.specialeventtype === 2)).map(r => +r.index)]);
	send(a, 'game_notice', [gameNotice.title, gameNotice.contents]);
	send(a, 'ranking_state', [3]);
	a.rank = 0;
	pushRanks();
	const g = guilds.get(a.guild);
	if (g) { send(a, 'guild_chat_data', [g.chat]); syncGuild(g); }
	const inv = a.invade, t = inv && +invadeType && inv.target === target && accounts.get(target);
	a.invade = null;
	if (t && t.socket && t.room && !t.dead && !t.battle && !a.dead) {
		const b = startBattle(a, t, inv.type);
		a.league = leagueOf(a.weight);
		enterMap(a, t.map, inv.type, b.end);
	}
};
function pushAttendance(a) {
	const day = Math.floor(now() / DAY), ws = weekStart();
	if (a.attendance.week !== ws) a.attendance = { week: ws, count: 0, day: -1 };
	let gold = 0; // the calendar comes with every login, today's gold with the first one of the day
	if (a.attendance.day !== day && a.attendance.count < ATTENDANCE_GOLD.length) a.gold += gold = ATTENDANCE_GOLD[a.attendance.count++];
	a.attendance.day = day;
	send(a, 'attendance', [1, a.attendance.count, a.gold, gold, ws, ws + 6 * DAY, ATTENDANCE_GOLD]);
}
H.unlink_kakao = (s, p, a) => { a.uid = null; };
H.gcm_token = (s, [token], a) => { a.gcmToken = token; };
H.game_notify = (s, [off], a) => { a.gameNotifyOff = !!off; };
H.review_state = (s, [state], a) => { a.reviewState = +state || 0; send(a, 'review_state', [a.reviewState, 0]); };
H.tutorial = (s, [index], a) => { a.tutorial = +index; console.log('tutorial', a.nickname, a.tutorial); };
H.Hk = H.ping3 = (s, p, a) => console.log('client reports a cheat:', a.nickname);
H.check_ping = s => emitS(s, 'check_ping', []);

// ---- station: fish, stats, passives, items ----
H.change_fish = (s, [fish], a) => {
	if (!owned(a, fish)) return send(a, 'change_fish', [3000]);
	a.lastUseFish = +fish;
	send(a, 'change_fish', [1, a.lastUseFish]);
};
H.buyfish = (s, p, a) => {
	const price = G('BUY_FISH_GOLD'), pool = buyable();
	if (!pool.length) return send(a, 'buy_fish', [3000]);
	if (a.gold < price) return send(a, 'buy_fish', [3002]);
	a.gold -= price;
	const f = rand(pool), { fresh, evo } = giveFish(a, f.index), extra = fresh ? 0 : +f.grade || 1;
	addStat(a, extra);
	send(a, 'buy_fish', [1, fresh, +f.index, a.gold, extra, a.statTotal, a.statLeftPoint, evo]);
};
H.use_stat_point = (s, [type, n], a) => {
	const k = STAT_KEYS[type | 0], max = G('MAX_POINT_PER_STAT') || Infinity;
	n = Math.floor(+n || 0);
	const ok = k && n > 0 && n <= a.statLeftPoint && a[k] + n <= max;
	if (ok) { a[k] += n; a.statLeftPoint -= n; }
	const msg = [ok ? 1 : 2900, a.sid, a.statLeftPoint, type | 0, k ? a[k] : 0];
	if (ok) toRoom(a, 'use_stat_point', msg); else send(a, 'use_stat_point', msg);
};
H.reset_stat_point = (s, p, a) => {
	const price = G('RESET_STAT_PRICE');
	if (a.statLeftPoint === a.statTotal) return send(a, 'reset_stat_point', [3101]);
	if (a.gold < price) return send(a, 'reset_stat_point', [3100]);
	a.gold -= price;
	a.statSpeedPoint = a.statAgilityPoint = a.statGrowthPoint = 0;
	for (const k of Object.keys(a.passives)) if (+(row('passive', k) || {}).consumetype !== 2) a.passives[k] = 0;
	a.statLeftPoint = a.statTotal;
	send(a, 'reset_stat_point', [1, a.sid, a.statLeftPoint, price, a.gold]);
	for (const b of peers(a)) send(b, 'reset_stat_point', [1, a.sid, a.statLeftPoint, 0, 0]);
};
H.passive_up = (s, [idx], a) => {
	const t = row('passive', idx), lv = a.passives[idx] || 0, cost = t ? +t['usecount' + (lv + 1)] || 0 : 0, type = t ? +t.consumetype : 0;
	const key = type === 1 ? 'statLeftPoint' : type === 2 ? 'gold' : null;
	if (!t || !+t.use || lv >= +t.maxlevel || (key && a[key] < cost)) return send(a, 'passive_up', [2900]);
	if (key) a[key] -= cost;
	a.passives[idx] = lv + 1;
	toRoom(a, 'passive_up', [1, a.sid, +idx, lv + 1, type, key ? a[key] : 0, type === 2 ? cost : 0]);
};
H.use_item = (s, [idx], a) => {
	const t = row('item', idx);
	if (!t) return send(a, 'use_item', [2900]);
	// An item is paid once a life: its use again (the auto shield's) is free.
	const again = a.usedItems.includes(+idx), has = !again && (a.items[idx] || 0) > 0, gold = has || again ? 0 : +t.consumegold || 0;
	if (a.gold < gold) return send(a, 'use_item', [2900]);
	if (has) a.items[idx]--;
	if (!again) a.usedItems.push(+idx);
	a.gold -= gold;
	send(a, 'use_item', [1, +idx, has ? 1 : 0, gold, a.gold]);
	if (a.room) giveBuff(a, (row('skill', t.skillindex) || {}).buff);
};
H.event_code = (s, [code], a) => {
	const c = coupons.get(String(code || '').toLowerCase().replace(/-/g, ''));
	if (a.gotEventReward) return send(a, 'event_code', [3450]);
	if (!c || c.used) return send(a, 'event_code', [3451]);
	const pool = buyable().filter(r => !owned(a, r.index)), fish = c.fish || +(rand(pool) || {}).index || 0;
	if (!fish) return send(a, 'event_code', [2900]);
	c.used = true;
	a.gotEventReward = true;
	giveFish(a, fish);
	send(a, 'event_code', [1, c.type, fish, a.gold, 0, c.fish ? 0 : fish]);
};

// ---- map play ----
// As the station's confirm box: the long product times 0.01f in single precision, rounded half to even (Convert.ToInt64).
function shareOf(w, percent) {
	const x = Math.fround(Math.fround(w * percent) * Math.fround(0.01)), r = Math.round(x);
	return x % 1 === 0.5 ? r - r % 2 : r;
}
H.revival = (s, [type], a) => {
	type = type | 0;
	let gold = 0, w = a.dead ? defaultWeight(a) : a.weight;
	if (type === 1 || type === 2) {
		const name = type === 1 ? 'INC_INITIAL_WEIGHT_' : 'INC_LINEAR_WEIGHT_';
		gold = G(name + 'GOLD');
		w = shareOf(a.weightWeek, G(name + 'PERCENT'));
		if (a.gold < gold || w <= a.weight) return send(a, 'revival', [2900]);
	}
	quit(a, 0);
	a.gold -= gold;
	a.usedItems = [];
	if (a.dead) a.rewardEarnWeightIndex = 0;
	a.dead = false;
	a.weight = w;
	a.weightMax = Math.max(a.weightMax, w);
	a.weightWeek = Math.max(a.weightWeek, w);
	a.league = leagueOf(w);
	a.life = { gold: 0, stat: 0, max: a.weightMax };
	send(a, 'revival', [1, type, gold, a.gold, a.weight, a.rewardEarnWeightIndex]);
	enterMap(a, leagueMap(a.league));
};
H.join_map = (s, [idx], a) => {
	if (idx === undefined || (table('map').length && !row('map', idx)) || a.dead) return send(a, 'join_map', [2100]);
	send(a, 'join_map', [1]);
	quit(a, 10);
	enterMap(a, +idx);
};
H.completed_join_room = (s, p, a) => {
	if (!a.map || a.dead) return;
	leaveRoom(a, 0);
	joinRoom(a);
};
H.goto_station = (s, p, a) => {
	quit(a, 0);
	a.map = 0;
	send(a, 'goto_station', [1]);
};
H.move = (s, p, a) => {
	if (!a.room || p.length < 9) return;
	a.move = p;
	const msg = JSON.stringify([a.sid, ...p.slice(0, 9)]);
	for (const b of peers(a)) if (b.socket) b.socket.emit('move', msg);
};
H.bump = (s, [isServer, def], a) => {
	if (!a.room || a.dead) return;
	if (!isServer) { // a fish the client spawned itself: eaten whole
		const n = fishRow(def);
		if (!n) return;
		const reward = Math.max(1, Math.round((+n.rewardweight || +n.weight || 1) * growthRate(a))), gold = +n.sellinggold || 0;
		gain(a, reward);
		addGold(a, gold);
		a.kills++;
		a.killCount++;
		send(a, 'bump', [1, false, true, a.sid, '', a.weight, 0, 0, reward, gold, now()]);
		for (const b of peers(a)) send(b, 'inc_weight', [reward, a.weight, a.sid]);
		send(a, 'kill_count', [a.killCount]);
		return afterGain(a);
	}
	const g = npcsOf(a), d = peers(a).find(b => b.sid === def);
	if (g && g.npcs.has(def)) return eatNpc(a, g, g.npcs.get(def));
	if (!d || d.dead || d.protect || a.protect || a.weight === d.weight) return;
	const [eater, prey] = a.weight > d.weight ? [a, d] : [d, a]; // the heavier fish eats the lighter one, whoever bit
	if (shielded(prey)) return;
	const take = prey.weight, reward = Math.max(1, Math.round(take * growthRate(eater))), b = eater.battle;
	const pvp = b && b === prey.battle;
	gain(eater, reward);
	eater.kills++;
	eater.killCount++;
	if (pvp) {
		b.kills.set(eater, (b.kills.get(eater) || 0) + 1);
		prey.weight = defaultWeight(prey);
		prey.protect = true;
	}
	toRoom(eater, 'bump', [1, true, !pvp, eater.sid, prey.sid, eater.weight, pvp ? prey.weight : 0, take, reward, 0, now()]);
	send(eater, 'kill_count', [eater.killCount]);
	const bite = +(fishRow(prey.lastUseFish) || {}).sellinggold || 0; // a player's fish pays what it sells for
	if (bite) { addGold(eater, bite); send(eater, 'reward_bite_in_map', [1, bite]); }
	if (pvp) toRoom(prey, 'auto_revival', [prey.sid, prey.weight]);
	else die(prey, eater);
	afterGain(eater);
};
H.suicide = (s, p, a) => { if (a.room && !a.dead) { leaveRoom(a, 2); die(a, null); } };
function die(a, killer) {
	const m = a.map, stat = Math.round(+(row('map', m) || {}).rewardstat || 0);
	quit(a, 2, true);
	a.map = 0;
	a.dead = true;
	a.deaths++;
	a.level++;
	addStat(a, stat);
	a.weight = defaultWeight(a);
	a.rewardEarnWeightIndex = 0;
	if (killer) a.revenges.unshift({ uid: killer.uniqueID, time: now() }), a.revenges.splice(30);
	send(a, 'dead_reward', [a.level, a.weight, a.weightWeek, a.weightStack, stat, a.life.gold, a.life.stat, 0, 0, 0, a.life.max, a.weightMax, 0, a.gold]);
	checkAchieves(a);
}
H.auto_revival = (s, [state], a) => { if ((state | 0) === 2) a.protect = false; };

// ---- battle: skills, buffs, ranks ----
H.use_skill = (s, [idx, pos, angle, targets], a) => {
	const t = row('skill', idx);
	if (!t) return send(a, 'use_skill', [2900]);
	const gold = +t.consumegold || 0;
	if (a.gold < gold) return send(a, 'use_skill', [2900]);
	a.gold -= gold;
	toRoom(a, 'use_skill', [1, a.sid, +idx, gold, pos, angle]);
	const room = [a, ...peers(a)];
	for (const sid of Array.isArray(targets) && targets.length ? targets : [a.sid]) {
		const x = room.find(b => b.sid === sid);
		if (x) giveBuff(x, t.buff);
	}
};
function giveBuff(x, idx) { // x and its room hear of the buff; it ends on its own on each client
	const buff = row('buff', idx);
	if (!buff) return;
	const until = now() + Math.round((+buff.duration || 0) * 1000);
	x.buffs = liveBuffs(x).filter(b => b[0] !== +buff.index).concat([[+buff.index, until]]);
	toRoom(x, 'add_buff', [x.sid, +buff.index, until]);
}
const shielded = x => liveBuffs(x).some(b => [3, 18].includes(+(row('buff', b[0]) || {}).affecttype)); // Shield, AutoShield
H.remove_buff = (s, [affect], a) => {
	a.buffs = liveBuffs(a).filter(b => +(row('buff', b[0]) || {}).affecttype !== +affect);
	for (const b of peers(a)) send(b, 'remove_buff', [a.sid, +affect]);
};
const weekRanking = () => [...accounts.values()].sort((x, y) => y.weightStack - x.weightStack || y.weight - x.weight);
H.my_rank = (s, p, a) => send(a, 'my_rank', [1, weekRanking().indexOf(a) + 1]);
// Whoever is online hears of a change of their place in the week's ranking (the HUD shows it).
const pushRanks = () => weekRanking().forEach((x, i) => { if (x.socket && x.rank !== i + 1) send(x, 'my_rank', [1, x.rank = i + 1]); });
H.realtime_rank = (s, p, a) => {
	const list = online().filter(x => x.room && !x.dead).sort((x, y) => y.weight - x.weight).slice(0, 20);
	send(a, 'realtime_rank', [1, list.map(x => [x.uniqueID, x.nickname, x.weight, x.lastUseFish, x.killCount])]);
};
H.week_rank = (s, p, a) => {
	H.my_rank(s, p, a); // the own row of the weekly list shows it
	send(a, 'week_rank', [1, weekRanking().slice(0, 100).map(x => ({ _id: x.uniqueID, nickname: x.nickname, weightStack: x.weightStack, killCount: x.killCount }))]);
};
function weekReset() {
	const rows = table('weekranking');
	weekRanking().filter(a => a.weightStack > 0).forEach((a, i) => {
		const rank = i + 1, r = rows.slice(0, -1).find(x => +x.beginrank <= rank && rank <= +x.endrank) || rows[rows.length - 1];
		if (r) addMail(a, { type: 1, rank, msgIndex: +r.msgindex || 0, gold: +r.rewardgold || 0, fish: +r.rewardfish || 0 });
	});
	for (const a of accounts.values()) {
		a.weightStack = a.killCount = 0;
		a.dead = false;
		a.weight = a.weightWeek = defaultWeight(a);
		a.league = leagueOf(a.weight);
		send(a, 'ranking_state', [2]);
		send(a, 'ranking_state', [3]);
	}
}
let lastWeek = weekStart();
setInterval(() => { if (weekStart() !== lastWeek) { lastWeek = weekStart(); weekReset(); } }, 60000);

// ---- records: mail, revenge, invade ----
const mailView = m => ({ key: m.key, type: m.type, date: m.date, read: m.read, got: m.got, gold: m.gold || 0, fish: m.fish || 0, rank: m.rank || 0,
	msgIndex: m.msgIndex, rewards: m.rewards || [] });
H.mail_list = (s, p, a) => send(a, 'mail_list', [1, a.mails.map(mailView)]);
H.mail_read = (s, [key], a) => { const m = a.mails.find(x => x.key === key); if (m) m.read = true; };
H.mail_delete = (s, [key], a) => {
	const i = a.mails.findIndex(x => x.key === key);
	if (i < 0) return send(a, 'mail_delete', [2900]);
	a.mails.splice(i, 1);
	send(a, 'mail_delete', [1, key]);
};
H.mail_get_item = (s, [key], a) => {
	const m = a.mails.find(x => x.key === key);
	if (!m || m.got) return send(a, 'mail_get_item', [2900]);
	m.got = m.read = true;
	let gold = m.gold || 0, stat = 0, fish = 0;
	const items = {}, fishes = m.fish ? [m.fish] : [];
	for (const r of m.rewards || []) {
		if (r.rt === 1) stat += r.rv;
		else if (r.rt === 2) gold += r.rv;
		else if (r.rt === 4) fishes.push(r.rv);
		else if (r.rt === 5) items[r.rv] = (items[r.rv] || 0) + (r.rc || 0);
	}
	for (const f of fishes) if (giveFish(a, f).fresh && !fish) fish = +f;
	for (const k in items) a.items[k] = (a.items[k] || 0) + items[k];
	addGold(a, gold);
	addStat(a, stat);
	send(a, 'mail_get_item', [1, key, a.gold, gold, stat, fish, 0, items]);
};
H.revenge_list = (s, p, a) => send(a, 'revenge_list', [1, a.revenges.filter(r => accounts.has(r.uid)).map(r => {
	const k = accounts.get(r.uid);
	return [k.uniqueID, k.nickname, r.time, leagueOf(k.weight), !k.socket];
})]);
H.invade = (s, [type, target], a) => {
	type = type | 0;
	const t = accounts.get(target), cost = { 3: 'RANK_WEIGHT_USE_GOLD', 4: 'REVENGE_USE_GOLD', 5: 'FRIEND_RANKING_USE_GOLD' }[type];
	const gold = cost ? G(cost) : 0;
	const r = !cost || !t || t === a || !t.socket || !t.room || t.dead || t.protect || mapType(t.map) === 3 ? 2153 : t.room === a.room ? 2111
		: t.battle || a.battle ? 2152 : leagueOf(t.weight) !== leagueOf(a.weight) ? 2151 : a.gold < gold ? 2900 : 2150;
	if (r !== 2150) return send(a, 'invade', [r]);
	a.gold -= gold;
	send(a, 'use_gold', [1, gold, a.gold, type + 5]);
	a.invade = { type, target: t.uniqueID };
	send(a, 'invade', [2150, type, t.uniqueID, HOST, GAME_PORT]);
};

// ---- achievements, store, friends ----
H.achieve_reward = (s, [idx], a) => {
	const t = row('achieve', idx), st = t && a.achieves[t.group];
	if (!st || st.index !== +idx || st.state !== 1) return send(a, 'achieve', [2900]);
	const type = +t.rewardtype, v = +t.rewardvalue || 0;
	let fish = 0, evo = 0, extra = 0;
	if (type === 1) addStat(a, v);
	else if (type === 2) addGold(a, v);
	else if (type === 4) { const g = giveFish(a, v); if (g.fresh) { fish = v; evo = g.evo; } else addStat(a, extra = +(fishRow(v) || {}).grade || 1); }
	st.state = 2;
	send(a, 'achieve', [1, +idx, 2, type, type === 4 ? fish : v, evo, extra]);
	const next = row('achieve', t.nextindex);
	if (next && +next.group === +t.group) {
		a.achieves[t.group] = { index: +next.index, state: 0 };
		send(a, 'achieve', [1, +next.index, 0]);
		checkAchieves(a);
	}
};
H.market_buy = (s, [platform, receipt], a) => {
	let o = {};
	try { o = JSON.parse(receipt); } catch (e) { }
	const id = String(o.orderId || ''), st = table('store').find(r => r.productid === o.productId);
	if (!st) return send(a, 'market_buy', [3400, id]);
	if (orders.has(id)) return send(a, 'market_buy', [3402, id]);
	if (+st.lifetimeitem === 1 && a.lifeTimeItems.includes(st.productid)) return send(a, 'market_buy', [3407, id]);
	orders.add(id);
	let gold = Math.round((+st.goldcount || 0) * (1 + (+st.bonus || 0) / 100));
	const first = !a.hasFirstBuy && table('specialevent').find(r => +r.specialeventtype === 2);
	if (first) gold += Math.round(gold * (+first.value1 || 0) / 100);
	a.gold += gold;
	addStat(a, +st.stat || 0);
	a.hasFirstBuy = true;
	a.lifeTimeItems.push(st.productid);
	send(a, 'market_buy', [1, id, a.gold, a.statTotal, a.statLeftPoint, true, st.productid]);
};
H.charge_point = (s, [point], a) => { a.gold += Math.max(0, point | 0); send(a, 'charge_point', [1, a.gold]); };
H.kakao_friend_invite = (s, [uuid, ticks], a) => {
	const limit = G('KAKAO_FRIEND_INVITE_TOTAL_LIMIT'), ms = Math.round(+ticks / 10000);
	if (limit && a.kakaoFriendInviteCount >= limit) return send(a, 'kakao_friend_invite', [2900]);
	a.kakaoFriendInviteCount++;
	a.kakaoFriendInvites[uuid] = iso(ms);
	a.gold += G('KAKAO_FRIEND_INVITE_REWARD_PER_PERSON');
	send(a, 'kakao_friend_invite', [1, a.kakaoFriendInviteCount, uuid, ms, a.gold]);
	checkAchieves(a);
};
H.kakao_friend_ranking_list = (s, [ids], a) => {
	const list = [...accounts.values()].filter(x => x.uid && (ids || []).includes(x.uid));
	send(a, 'kakao_friend_ranking_list', [1, list.map(x => ({ id: x.uniqueID, nick: x.nickname, kakaoID: x.uid, weight: x.weight,
		weightStack: x.weightStack, fish: x.lastUseFish, login: !!x.socket }))]);
};
H.kakao_boast = (s, [uid], a) => send(a, 'kakao_boast', accounts.has(uid) ? [1, uid, a.gold, 0] : [2900]);

// ---- guild and chat ----
// Guild refusals, as the game's text table tells them (NET_FAIL_GUILD_<code>).
const NO_GUILD = 3500, IN_A_GUILD = 3501, GUILD_FULL = 3502, GUILD_NAME_TAKEN = 3503, NO_GOLD = 3504, NOT_ALLOWED = 3505, NOT_A_MEMBER = 3506;
const RESERVED_FULL = 3511, NO_RESERVATION = 3512, NO_SUCH_MEMBER = 3515, BAD_GUILD_NAME = 3516, BAD_NOTICE = 3517;
const member = (g, uid) => g && g.members.find(m => m.uid === uid);
const nick = uid => (accounts.get(uid) || {}).nickname || '';
const isOn = uid => accounts.has(uid) && accounts.get(uid).socket ? 1 : 0;
function guildInfo(a) {
	const g = guilds.get(a.guild);
	if (!g) return { rgid: a.rgid || '' };
	return { gid: g.id, rgid: '', name: g.name, notice: g.notice, access: g.access, rd: iso(g.rd),
		members: g.members.map(m => ({ uid: m.uid, nick: nick(m.uid), auth: m.auth, login: isOn(m.uid) })),
		reserved: g.reserved.map(uid => ({ uid, nick: nick(uid), login: isOn(uid) })) };
}
const guildList = () => [...guilds.values()].sort((x, y) => y.rd - x.rd).map(g => ({ id: g.id, name: g.name, access: g.access, rd: iso(g.rd), count: g.members.length }));
function syncGuild(g, except) {
	for (const m of g.members) { const x = accounts.get(m.uid); if (x !== except) send(x, 'guild_info', [guildInfo(x)]); }
}
const guildNameOk = n => n.length >= (G('GUILD_NAME_MIN') || 1) && n.length <= (G('GUILD_NAME_MAX') || 20);
function dropReserve(a) {
	const g = guilds.get(a.rgid);
	if (g) g.reserved = g.reserved.filter(u => u !== a.uniqueID);
	a.rgid = '';
}
function addMember(g, a, auth) {
	dropReserve(a);
	a.guild = g.id;
	g.members.push({ uid: a.uniqueID, auth });
}
function removeMember(g, uid) {
	g.members = g.members.filter(m => m.uid !== uid);
	const a = accounts.get(uid);
	if (a) a.guild = null;
	if (!g.members.length) { for (const r of g.reserved) accounts.get(r).rgid = ''; return guilds.delete(g.id); }
	if (!g.members.some(m => m.auth === 3)) (g.members.find(m => m.auth === 2) || g.members[0]).auth = 3;
	syncGuild(g);
}
H.refresh_guild = (s, p, a) => send(a, 'refresh_guild', [1, guildInfo(a), guildList()]);
H.guild_info = (s, p, a) => send(a, 'guild_info', [guildInfo(a)]);
H.guild_list = (s, p, a) => send(a, 'guild_list', [guildList()]);
H.create_guild = (s, [name, access], a) => {
	name = String(name || '');
	const price = G('GUILD_CREATE_PRICE');
	const r = a.guild ? IN_A_GUILD : !guildNameOk(name) ? BAD_GUILD_NAME : [...guilds.values()].some(g => g.name === name) ? GUILD_NAME_TAKEN : a.gold < price ? NO_GOLD : 1;
	if (r !== 1) return send(a, 'create_guild', [r]);
	a.gold -= price;
	const g = { id: crypto.randomBytes(12).toString('hex'), name, notice: '', access: access | 0, rd: now(), members: [], reserved: [], chat: [] };
	guilds.set(g.id, g);
	addMember(g, a, 3);
	send(a, 'create_guild', [1, guildInfo(a), a.gold]);
};
H.join_guild = (s, [gid], a) => {
	const g = guilds.get(gid);
	const r = a.guild ? IN_A_GUILD : !g ? NO_GUILD : g.access !== 0 ? NOT_ALLOWED : g.members.length >= (G('GUILD_MAX_MEMBERS') || Infinity) ? GUILD_FULL : 1;
	if (r !== 1) return send(a, 'join_guild', [r]);
	addMember(g, a, 1);
	send(a, 'join_guild', [1, guildInfo(a)]);
	send(a, 'guild_chat_data', [g.chat]);
	syncGuild(g, a);
};
H.leave_guild = (s, p, a) => {
	const g = guilds.get(a.guild);
	if (!g) return send(a, 'leave_guild', [NOT_A_MEMBER]);
	removeMember(g, a.uniqueID);
	send(a, 'leave_guild', [1]);
};
H.ban_guild = (s, [uid], a) => {
	const g = guilds.get(a.guild), me = member(g, a.uniqueID), them = member(g, uid);
	const r = !me ? NOT_A_MEMBER : !them ? NO_SUCH_MEMBER : me.auth < 2 || them.auth >= me.auth ? NOT_ALLOWED : 0;
	if (r) return send(a, 'ban_guild', [r]);
	const banned = accounts.get(uid);
	removeMember(g, uid);
	send(a, 'ban_guild', [1, uid]);
	send(banned, 'ban_guild', [1, uid]);
};
H.add_reserved_guild = (s, [gid], a) => {
	const g = guilds.get(gid);
	const r = a.guild ? IN_A_GUILD : !g ? NO_GUILD : g.reserved.length >= (G('GUILD_MAX_RESERVED_MEMBERS') || Infinity) ? RESERVED_FULL : 1;
	if (r !== 1) return send(a, 'add_reserved_guild', [r]);
	dropReserve(a);
	a.rgid = g.id;
	g.reserved.push(a.uniqueID);
	send(a, 'add_reserved_guild', [1, g.id]);
	syncGuild(g);
};
H.remove_reserved_guild = (s, p, a) => {
	const g = guilds.get(a.rgid);
	dropReserve(a);
	send(a, 'remove_reserved_guild', [1]);
	if (g) syncGuild(g);
};
H.process_reserved_guild = (s, [uid, agree], a) => {
	const g = guilds.get(a.guild), me = member(g, a.uniqueID), x = accounts.get(uid);
	const r = !me ? NOT_A_MEMBER : me.auth < 2 ? NOT_ALLOWED : !g.reserved.includes(uid) ? NO_RESERVATION
		: agree && g.members.length >= (G('GUILD_MAX_MEMBERS') || Infinity) ? GUILD_FULL : 0;
	if (r) return send(a, 'process_reserved_guild', [r]);
	if (agree && !x.guild) addMember(g, x, 1); else dropReserve(x);
	send(a, 'process_reserved_guild', [1]);
	send(x, 'guild_info', [guildInfo(x)]);
	syncGuild(g, a);
};
H.change_guild_auth = (s, [uid, auth], a) => {
	const g = guilds.get(a.guild), me = member(g, a.uniqueID), them = member(g, uid);
	auth = auth | 0;
	const r = !me ? NOT_A_MEMBER : !them ? NO_SUCH_MEMBER : me.auth !== 3 || them === me || auth < 1 || auth > 3 ? NOT_ALLOWED : 0;
	if (r) return send(a, 'change_guild_auth', [r]);
	them.auth = auth;
	if (auth === 3) me.auth = 2;
	send(a, 'change_guild_auth', [1]);
	syncGuild(g, a);
};
// Guild edits by a member of at least minAuth: check returns an error code or nothing, reply gives the values after R.
function guildEdit(a, ev, minAuth, price, check, reply) {
	const g = guilds.get(a.guild), me = member(g, a.uniqueID);
	const r = !me ? NOT_A_MEMBER : me.auth < minAuth ? NOT_ALLOWED : a.gold < price ? NO_GOLD : check(g);
	if (r) return send(a, ev, [r]);
	a.gold -= price;
	send(a, ev, [1, ...reply(g)]);
	syncGuild(g, a);
}
H.adv_guild = (s, p, a) => guildEdit(a, 'adv_guild', 2, G('GUILD_ADVERTISE_PRICE'), () => 0, g => { g.rd = now(); return [iso(g.rd), a.gold]; });
H.change_guild_name = (s, [name], a) => {
	name = String(name || '');
	guildEdit(a, 'change_guild_name', 3, G('GUILD_CHANGENAME_PRICE'),
		g => !guildNameOk(name) ? BAD_GUILD_NAME : [...guilds.values()].some(x => x !== g && x.name === name) ? GUILD_NAME_TAKEN : 0,
		g => [g.name = name, a.gold]);
};
H.change_guild_notice = (s, [text], a) => {
	text = String(text || '');
	guildEdit(a, 'change_guild_notice', 2, 0, () => G('GUILD_NOTICE_MAX') && text.length > G('GUILD_NOTICE_MAX') ? BAD_NOTICE : 0, g => [g.notice = text]);
};
H.change_guild_access = (s, [access], a) => guildEdit(a, 'change_guild_access', 2, 0, () => 0, g => [g.access = access | 0]);
H.chat = (s, [type, text], a) => {
	const g = guilds.get(a.guild);
	if (!g) return;
	const c = { ct: 1, uid: a.uniqueID, n1: a.nickname, d: iso(), c: String(text || '').slice(0, G('GUILD_CHAT_MAX_LENGTH') || 100) };
	g.chat.push(c);
	g.chat.splice(0, g.chat.length - (G('GUILD_CHAT_MAX_COUNT') || 50));
	for (const m of g.members) send(accounts.get(m.uid), 'chat', [c]);
};

// ---- operator console (stdin): gm TEXT | notice TITLE|TEXT | coupon CODE [FISH] | stat NICK N | item NICK INDEX N | grow NICK KG | reset ----
readline.createInterface({ input: process.stdin }).on('line', line => {
	const [cmd, ...rest] = line.trim().split(' '), text = rest.join(' '), named = [...accounts.values()].find(x => x.nickname === rest[0]);
	if (cmd === 'gm') for (const a of online()) send(a, 'gm_notice', [text, 1, G('GM_MSG_DURATION') || 5]);
	else if (cmd === 'notice') [gameNotice.title, gameNotice.contents = ''] = text.split('|');
	else if (cmd === 'coupon' && rest[0]) coupons.set(rest[0].toLowerCase().replace(/-/g, ''), { type: 3, fish: +rest[1] || 0, used: false });
	else if (cmd === 'stat' && rest[1]) { if (named) addStat(named, +rest[1] || 0); }
	else if (cmd === 'item' && rest[2]) { if (named) named.items[rest[1]] = (named.items[rest[1]] || 0) + (+rest[2] || 0); }
	else if (cmd === 'grow' && rest[1]) { // weight given in the map, as if eaten there
		const a = online().find(x => x.nickname === rest[0] && x.room), w = +rest[1] || 0;
		if (a) { gain(a, w); toRoom(a, 'inc_weight', [w, a.weight, a.sid]); afterGain(a); }
	}
	else if (cmd === 'reset') weekReset();
});
console.log(`front on ${PORT}, game on ${GAME_PORT}`);
