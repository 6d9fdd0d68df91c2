// Boots the app from the stand-in server in headless Chromium and checks that an anonymous
// visitor is shown the sign-in dialog. Usage: node boot.js http://127.0.0.1:5080/
const { chromium } = require('playwright-core');

(async () => {
  const browser = await chromium.launch({
    executablePath: process.env.CHROMIUM || '/usr/bin/chromium',
    args: ['--no-sandbox', '--disable-gpu', '--disable-quic', '--no-first-run', '--disable-background-networking',
           '--disable-component-update', '--disable-sync'],
  });
  const errors = [];
  try {
    const page = await browser.newPage();
    page.on('pageerror', e => errors.push(e.message));
    page.on('console', m => { if (m.type() === 'error' && /Unhandled exception|could not find/i.test(m.text())) errors.push(m.text()); });
    await page.goto(process.argv[2] || 'http://127.0.0.1:5080/');
    await page.waitForSelector('input[type=password]', { state: 'visible', timeout: 60000 });
    if (!(await page.textContent('body')).includes('Login to your account')) throw new Error('no sign-in dialog');
    if (errors.length) throw new Error(errors.join('\n'));
    console.log('browser boot: the sign-in dialog renders');
  } finally {
    await browser.close();
  }
})().catch(e => { console.error('browser boot failed: ' + e.message); process.exit(1); });
